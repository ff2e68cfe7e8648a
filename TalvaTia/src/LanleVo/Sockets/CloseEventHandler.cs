/*
 * Handler type for a close event, taking the sender and SocketEventArgs.
 */
namespace LanleVo.Sockets
{
    public delegate void CloseEventHandler(object sender, SocketEventArgs e);
}
