/*
 * Autoload kinds are numbered 1 to 5, so the default zero value matches no named member.
 */
namespace Tortavo
{
    public enum AUTOLOAD
    {
        ARTISTALBUM = 1,

        ALBUM = 2,

        GENRE = 3,

        VIDEO = 4,

        RADIO = 5,
    }
}
