/*
 * Error event handler type, taking the sender and SocketEventArgs like the others.
 */
namespace LanleVo.Sockets
{
    public delegate void SockErrEventHandler(object sender, SocketEventArgs e);
}
