/*
 * Message event handler type, taking a sender and a SocketEventArgs argument.
 */
namespace LanleVo.Sockets
{
    public delegate void MessageEventHandler(object sender, SocketEventArgs e);
}
