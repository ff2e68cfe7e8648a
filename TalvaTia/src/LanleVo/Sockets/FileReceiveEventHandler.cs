/*
 * Handler type for file-receive events, taking the sender and SocketEventArgs.
 */
namespace LanleVo.Sockets
{
    public delegate void FileReceiveEventHandler(object sender, SocketEventArgs e);
}
