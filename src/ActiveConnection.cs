/*
 * Pairs a connection's key with its TCP client and the stream used to talk to it.
 */
using System.IO;
using System.Net.Sockets;

internal class ActiveConnection
{
    public string key;
    public TcpClient client;
    public Stream stream;
}
