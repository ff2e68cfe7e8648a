/*
 * Playlist-info change handler type using the standard sender and EventArgs parameters.
 */
using System;

namespace TalvaTia
{
    public delegate void PlaylistInfoChangeDelegate(object sender, EventArgs e);
}
