using System;

namespace TalvaTia
{
    /// <summary>
    /// Same shape as SendTextEventHandler, yet the two delegate types do not convert implicitly.
    /// </summary>
    public delegate void sendTextDelegate(object sender, EventArgs e);
}
