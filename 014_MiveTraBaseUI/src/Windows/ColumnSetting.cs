namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Settings of a table column as the table settings dialog edits them.
    /// </summary>
    public interface IColumnSetting
    {
        /// <summary>1-based position; visible columns first.</summary>
        int Sequence { get; set; }

        bool Freeze { get; set; }

        bool CanFreeze { get; set; }

        bool Visible { get; set; }

        /// <summary>Width as text ("Auto", "*" or pixels).</summary>
        string Width { get; set; }
    }

    public class ColumnSetting : NotifyPropertyChangedBase, IColumnSetting
    {
        private int _Sequence;
        private bool _Freeze;
        private bool _CanFreeze;
        private bool _Visible;
        private string _Width;

        public int Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; RaisePropertyChanged(() => Sequence); }
        }

        public bool Freeze
        {
            get { return _Freeze; }
            set { _Freeze = value; RaisePropertyChanged(() => Freeze); }
        }

        public bool CanFreeze
        {
            get { return _CanFreeze; }
            set { _CanFreeze = value; RaisePropertyChanged(() => CanFreeze); }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; RaisePropertyChanged(() => Visible); }
        }

        public string Width
        {
            get { return _Width; }
            set { _Width = value; RaisePropertyChanged(() => Width); }
        }
    }
}
