/*
 * Handler type for file-received events, with the same parameters as the neighbouring socket
 * handlers.
 */
namespace LanleVo.Sockets
{
    public delegate void FileReceivedEventHandler(object sender, SocketEventArgs e);
}
