/*
 * Abstract base that describes a viewer button by name, tooltip, button kind and visibility, for
 * data binding. Each constructor fills every property, defaulting the kind to None, visibility to
 * Visible and strings to empty. Only Visibility reports later changes.
 */
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
using System.Windows;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation
{
    public abstract class DefaultButton : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing store for Visibility. Constructors write it directly, so no change notification
        /// is raised while an object is being built.
        /// </summary>
        private Visibility _Visibility;

        protected DefaultButton(string name)
        {
            Name = name;
            ButtonType = ButtonType.None;
            _Visibility = Visibility.Visible;
            ToolTip = string.Empty;
        }

        protected DefaultButton(string name, string toolTip)
        {
            Name = name;
            ToolTip = toolTip;
            ButtonType = ButtonType.None;
            _Visibility = Visibility.Visible;
        }

        protected DefaultButton(string name, string toolTip, Visibility visibility)
        {
            Name = name;
            ToolTip = toolTip;
            ButtonType = ButtonType.None;
            _Visibility = visibility;
        }

        /// <summary>
        /// Type-only form, for buttons known by their ButtonType rather than by a name or tooltip.
        /// </summary>
        protected DefaultButton(ButtonType buttonType, Visibility visibility)
        {
            Name = string.Empty;
            ToolTip = string.Empty;
            ButtonType = buttonType;
            _Visibility = visibility;
        }

        protected DefaultButton(string name, string toolTip, Visibility visibility, ButtonType buttonType)
        {
            Name = name;
            ToolTip = toolTip;
            ButtonType = buttonType;
            _Visibility = visibility;
        }

        public string Name { get; set; }

        public ButtonType ButtonType { get; set; }

        public string ToolTip { get; set; }

        /// <summary>
        /// The only property that raises PropertyChanged, so a bound view reacts when a button is
        /// shown or hidden. Changes to Name, ButtonType and ToolTip are not announced.
        /// </summary>
        public Visibility Visibility
        {
            get { return _Visibility; }
            set
            {
                _Visibility = value;

                RaisePropertyChanged(() => Visibility);
            }
        }
    }
}
