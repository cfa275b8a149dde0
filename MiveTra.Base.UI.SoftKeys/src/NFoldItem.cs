using System.Windows.Media;

namespace MiveTra.Base.UI.SoftKeys
{
    /// <summary>
    /// One choice of an n-fold key: its value, its text and an optional icon.
    /// </summary>
    public class NFoldItem : NotifyPropertyChangedBase
    {
        public NFoldItem()
        {
            // Never null, so callers read IconValue.IconBrush without a check.
            IconValue = new NFoldItemIcon();
        }

        private int _Value;
        public int Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public NFoldItemIcon IconValue { get; private set; }
    }

    /// <summary>
    /// Icon of an n-fold choice; a null IconBrush means the choice is shown by its text.
    /// </summary>
    public class NFoldItemIcon
    {
        public Brush IconBrush { get; set; }
    }
}
