/*
 * Pairs a required ParameterConfigBase, through which CellData reads and writes entry values, with
 * an optional ViewConfigParameter and a BindingPath that RowData.IsChanged uses to match cells.
 */
using System;

namespace MiveTra.Base.ListBase.UI.Inline
{
    public class ParameterViewConfig
    {
        public ParameterViewConfig(ParameterConfigBase parameterConfig)
            : this(parameterConfig, null)
        {
        }

        public ParameterViewConfig(ParameterConfigBase parameterConfig, ViewConfigParameter viewConfigParameter)
        {
            if (parameterConfig == null)
            {
                throw new ArgumentNullException("parameterConfig");
            }

            ParameterConfig = parameterConfig;
            ViewConfig = viewConfigParameter;
        }

        public ParameterConfigBase ParameterConfig { get; set; }
        public ViewConfigParameter ViewConfig
        {
            get;
            set;
        }
        /// <summary>
        /// No constructor sets this, so it stays null until assigned, and such a cell never matches
        /// a name in RowData.IsChanged.
        /// </summary>
        public string BindingPath
        {
            get;
            set;
        }
    }
}
