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

    public class ColumnSetting : IColumnSetting
    {
        public int Sequence { get; set; }

        public bool Freeze { get; set; }

        public bool CanFreeze { get; set; }

        public bool Visible { get; set; }

        public string Width { get; set; }
    }
}
