using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using mysocket;
using Xunit;

public class aspsockTests
{
    /// <summary>
    /// Connects a new aspsock, as a page does, to a one-shot server on 127.0.0.1 that reads once and
    /// answers reply(what it read), then closes.
    /// </summary>
    static aspsock connect(Func<string, string> reply, out Task served)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        served = Task.Run(() =>
        {
            using (Socket client = listener.AcceptSocket())
            {
                byte[] buffer = new byte[4096];
                int n = client.Receive(buffer);
                client.Send(Encoding.ASCII.GetBytes(reply(Encoding.ASCII.GetString(buffer, 0, n))));
            }
            listener.Stop();
        });
        aspsock sock = new aspsock();
        Assert.True(sock.Class_Initial());
        Assert.True(sock.createtcpsocket());
        Assert.True(sock.connectsocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
        return sock;
    }

    [Fact]
    public async Task RoundTripSendsAsciiAndReceivesTheReply()
    {
        aspsock sock = connect(text => text.ToUpperInvariant(), out Task served);
        Assert.True(sock.send("héllo"));
        Assert.True(sock.receive());
        Assert.Equal("H?LLO", sock.receivemessage);
        Assert.True(sock.class_teminial());
        await served;
    }

    [Fact]
    public async Task ReplyLongerThanOneBufferArrivesWhole()
    {
        aspsock sock = connect(text => string.Concat(Enumerable.Repeat(text, 300)), out Task served);
        sock.send("abcde");
        sock.receive();
        Assert.Equal(string.Concat(Enumerable.Repeat("abcde", 300)), sock.receivemessage);
        sock.class_teminial();
        await served;
    }

    [Fact]
    public void CloseWithoutSocketAnswersFalse()
    {
        aspsock sock = new aspsock();
        sock.Class_Initial();
        Assert.False(sock.class_teminial());
    }

    [Fact]
    public void ConnectRejectsHostName()
    {
        aspsock sock = new aspsock();
        sock.createtcpsocket();
        Assert.Throws<FormatException>(() => sock.connectsocket("localhost", 9000));
    }
}
