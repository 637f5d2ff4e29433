namespace Prilaria.TI.Konnektor.DienstRef
{
    /// <summary>
    /// What an ITI-18 answer carries: document entries, folders, or a folder with its documents.
    /// </summary>
    public enum ResponseType
    {
        Documents,
        Folder,
        FolderContent
    }
}
