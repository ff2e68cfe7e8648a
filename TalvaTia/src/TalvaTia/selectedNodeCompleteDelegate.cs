/*
 * Handler type for node-selection completion, taking a sender and EventArgs.
 */
using System;

namespace TalvaTia
{
    public delegate void selectedNodeCompleteDelegate(object sender, EventArgs e);
}
