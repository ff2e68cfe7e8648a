/*
 * Send-text handler type with the standard (object sender, EventArgs e) event shape.
 */
using System;

namespace TalvaTia
{
    public delegate void SendTextEventHandler(object sender, EventArgs e);
}
