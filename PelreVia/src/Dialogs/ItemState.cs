namespace Dialogs
{
    /// <summary>
    /// Values are separate bits, so states could be combined, though FillBackground checks only for
    /// an exact Selected. The sync states of a playlist are stored as integers in its file's
    /// action attribute: None (synced), Modified (to copy on the next sync), Delete (to delete on
    /// the next sync) and Error (the last sync or the size check failed; its notes are in Tag).
    /// </summary>
    public enum ItemState
    {
        Normal = 0,
        None = 0,
        Selected = 1,
        Modified = 2,
        Hot = 4,
        Delete = 8,
        Disabled = 16,
        Error = 32,
        Pressed = 128,
    }
}
