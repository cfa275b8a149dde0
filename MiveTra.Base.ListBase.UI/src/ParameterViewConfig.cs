using System;

namespace MiveTra.Base.ListBase.UI
{
    /// <summary>
    /// Used for use of multiple lists with the same parameter types.
    /// By fixing the parameter bindings in the table adapter, this view config ensures a parameter is pushed back and forth even if here is not mentioned in a view config file.
    /// Assign this pre-defined bindings to a list by AssignedParameterViewConfigs property in TableAdapter object.
    /// </summary>
    public class ParameterViewConfig
    {
        /// <summary>
        /// Pairs the parameter setting with no view setting.
        /// </summary>
        public ParameterViewConfig(ParameterConfigBase parameterConfig)
            :this(parameterConfig, null)
        {
        }

        public ParameterViewConfig(ParameterConfigBase parameterConfig, ViewConfigParameter viewConfigParameter)
        {
            // Only the constructor rejects a null parameter config; the ParameterConfig setter
            // does not check.
            if (parameterConfig == null) throw new ArgumentNullException("parameterConfig");
            ParameterConfig = parameterConfig;
            // May be null when the parameter has no view setting.
            ViewConfig = viewConfigParameter;
        }


        public ParameterConfigBase ParameterConfig { get; set; }

        public ViewConfigParameter ViewConfig { get; set; }
    }
}
