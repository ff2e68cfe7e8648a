namespace Dialogs
{
    /// <summary>
    /// Values are separate bits, so states could be combined, though FillBackground checks only for
    /// an exact Selected.
    /// </summary>
    public enum ItemState
    {
        Normal = 0,
        Selected = 1,
        Hot = 4,
        Disabled = 16,
        Pressed = 128,
    }
}
