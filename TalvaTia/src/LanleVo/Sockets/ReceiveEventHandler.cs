/*
 * Receive event handler type, with sender and SocketEventArgs parameters.
 */
namespace LanleVo.Sockets
{
    public delegate void ReceiveEventHandler(object sender, SocketEventArgs e);
}
