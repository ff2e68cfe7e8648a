/*
 * Node-selection handler type with the standard sender and EventArgs parameters.
 */
using System;

namespace TalvaTia
{
    public delegate void selectedNodeDelegate(object sender, EventArgs e);
}
