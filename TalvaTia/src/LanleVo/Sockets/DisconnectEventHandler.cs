/*
 * Disconnect event handler type, which receives the raising object and SocketEventArgs.
 */
namespace LanleVo.Sockets
{
    public delegate void DisconnectEventHandler(object sender, SocketEventArgs e);
}
