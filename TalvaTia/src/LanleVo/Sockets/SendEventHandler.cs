/*
 * Send event handler type, which gets the sender and a SocketEventArgs instance.
 */
namespace LanleVo.Sockets
{
    public delegate void SendEventHandler(object sender, SocketEventArgs e);
}
