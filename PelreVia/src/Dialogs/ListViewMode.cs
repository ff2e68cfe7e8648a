/*
 * Three list view sizes, numbered from one rather than zero.
 */
namespace Dialogs
{
    public enum ListViewMode
    {
        Small = 1,
        Medium = 2,
        Large = 3
    }
}
