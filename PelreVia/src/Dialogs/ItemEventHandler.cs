/*
 * Delegate signatures for list item events; the paint handler receives ItemPaintEventArgs for
 * drawing one item, while the others take plain EventArgs.
 */
using System;

namespace Dialogs
{
    public delegate void ItemEventHandler(object sender, EventArgs e);

    public delegate void ItemPaintEventHandler(object sender, ItemPaintEventArgs e);

    public delegate void SelectionHandler(object sender, EventArgs e);

    public delegate void ChangeHandler(object sender, EventArgs e);

    public delegate void RefreshHandler(object sender, EventArgs e);

    public delegate void CloseHandler(object sender, EventArgs e);
}
