/*
 * Handler type for a connect event: the sender plus SocketEventArgs data.
 */
namespace LanleVo.Sockets
{
    public delegate void ConnectEventHandler(object sender, SocketEventArgs e);
}
