/*
 * Tests drive aspsock over loopback TCP in the page's call order: Class_Initial, createtcpsocket,
 * connectsocket, send, receive, then class_teminial. The connect helper starts a one-shot server
 * task that each test awaits only after closing the socket, because that task blocks on a final
 * read until the client disconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using mysocket;
using Xunit;

public class aspsockTests
{
    /// <summary>
    /// Connects a new aspsock, as a page does, to a one-shot server on 127.0.0.1 that reads once,
    /// answers with the pieces of reply(what it read) 20 ms apart, then waits for the page to close.
    /// </summary>
    static aspsock connect(Func<string, IEnumerable<string>> reply, out Task served)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
        // connecting.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        served = Task.Run(() =>
        {
            using (Socket client = listener.AcceptSocket())
            {
                byte[] buffer = new byte[4096];
                int n = client.Receive(buffer);
                foreach (string piece in reply(Encoding.ASCII.GetString(buffer, 0, n)))
                {
                    client.Send(Encoding.ASCII.GetBytes(piece));
                    // Spacing the pieces out makes it likely they arrive in separate reads.
                    Thread.Sleep(20);
                }
                // Waits until the client closes, so the server never closes the connection first.
                client.Receive(buffer);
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
        aspsock sock = connect(text => new[] { text.ToUpperInvariant() }, out Task served);
        Assert.True(sock.send("héllo"));
        Assert.True(sock.receive());
        // ASCII encoding turns é into ?, so héllo becomes H?LLO after the server uppercases it.
        Assert.Equal("H?LLO", sock.receivemessage);
        Assert.True(sock.class_teminial());
        await served;
    }

    [Theory]
    [InlineData(375, 1)] // longer than one buffer
    [InlineData(256, 1)] // an exact multiple of the buffer
    [InlineData(125, 2)] // sent in two pieces
    public async Task ReplyArrivesWhole(int repeats, int pieces)
    {
        // For repeats 125 and pieces 2, the server sends abcd 125 times (500 characters), twice,
        // so 1000 characters are expected.
        aspsock sock = connect(text => Enumerable.Repeat(string.Concat(Enumerable.Repeat(text, repeats)), pieces), out Task served);
        sock.send("abcd");
        // The 5000 ms limit makes a hung receive fail the test instead of stalling it.
        Assert.True(Task.Run(() => sock.receive()).Wait(5000));
        Assert.Equal(string.Concat(Enumerable.Repeat("abcd", repeats * pieces)), sock.receivemessage);
        sock.class_teminial();
        await served;
    }

    [Fact]
    public void CloseWithoutSocketAnswersFalse()
    {
        aspsock sock = new aspsock();
        sock.Class_Initial();
        // Closing is expected to answer false when no socket was ever created.
        Assert.False(sock.class_teminial());
    }

    [Fact]
    public void ConnectRejectsHostName()
    {
        aspsock sock = new aspsock();
        sock.createtcpsocket();
        // connectsocket is expected to accept only IP address text, not host names.
        Assert.Throws<FormatException>(() => sock.connectsocket("localhost", 9000));
    }
}
