namespace RenraTo.MakeST.UI.ViewModels
{
    /// <summary>
    /// Which of the four path fields of the start screen a file dialog is opened for.
    /// </summary>
    public enum DialogType
    {
        InventoryFile,
        ReportFile,
        InputFile,
        OutputFile
    }
}
