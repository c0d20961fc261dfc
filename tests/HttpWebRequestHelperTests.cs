/*
 * Calls HttpWebRequestHelper.GetXMLurl against local servers. The tests check that a null body
 * makes a GET and a given body a form POST, that text is encoded and decoded in the named charset,
 * that a non-200 status gives empty text and no answer gives null, and that a POST keeps to its
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Net;
using System.Text;
using SmallCorpManage;
using Xunit;

public class HttpWebRequestHelperTests
{
    private static readonly Encoding Gb2312 = Encoding.GetEncoding("GB2312");

    /// <summary>
    /// Encodes the text in GB2312 and sets the status; LoopbackServer closes the response
    /// afterwards.
    /// </summary>
    private static void Reply(HttpListenerContext c, int status, string text)
    {
        byte[] body = Gb2312.GetBytes(text);
        c.Response.StatusCode = status;
        c.Response.OutputStream.Write(body, 0, body.Length);
    }

    [Fact]
    public void Get_returns_the_body_decoded_in_the_given_charset()
    {
        using (var server = new LoopbackServer(c => Reply(c, 200, c.Request.HttpMethod + " 版本")))
        {
            // The server echoes the method, which shows that a null body makes the call a GET.
            Assert.Equal("GET 版本", HttpWebRequestHelper.GetXMLurl(server.Url, null, "GB2312", null));
        }
    }

    [Fact]
    public void Post_sends_a_form_in_the_given_charset()
    {
        using (var server = new LoopbackServer(c =>
        {
            string body = new StreamReader(c.Request.InputStream, Gb2312).ReadToEnd();
            Reply(c, 200, c.Request.HttpMethod + " " + c.Request.ContentType + " " + body);
        }))
        {
            // The echo carries the method, the content type and the decoded body, so a single
            // comparison checks all three.
            Assert.Equal("POST application/x-www-form-urlencoded 名称=客户端",
                HttpWebRequestHelper.GetXMLurl(server.Url, "名称=客户端", "GB2312", new CookieContainer()));
        }
    }

    [Fact]
    public void A_status_other_than_OK_gives_empty_text_and_no_answer_gives_null()
    {
        using (var server = new LoopbackServer(c => Reply(c, 202, "accepted")))
        {
            // 202 is a success code, yet only 200 returns the body.
            Assert.Equal("", HttpWebRequestHelper.GetXMLurl(server.Url, null, "GB2312", null));
        }
        // Nothing listens on the port, so the call gives null within the 2000 ms timeout passed
        // last.
        Assert.Null(HttpWebRequestHelper.GetXMLurl("http://127.0.0.1:" + LoopbackServer.FreePort() + "/", null, "GB2312", null, 2000));
    }

    [Fact]
    public void A_post_to_a_server_that_does_not_take_the_connection_keeps_to_the_timeout()
    {
        // A listener whose backlog is full: the system drops further connection attempts.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        // A backlog of 1, filled by four pending connects, makes the system drop the post's
        // connection attempt rather than refuse it.
        listener.Start(1);
        var waiting = new List<TcpClient>();
        for (int i = 0; i < 4; i++)
        {
            waiting.Add(new TcpClient());
            waiting[i].ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
        }
        Task post = Task.Run(() => HttpWebRequestHelper.GetXMLurl("http://" + listener.LocalEndpoint + "/", "a=1", "GB2312", null, 1000));
        // ContinueWith completes whether the post returns or throws; 15 s leaves ample room beyond
        // its 1000 ms timeout.
        bool ended = post.ContinueWith(t => { }).Wait(15000);
        waiting.ForEach(c => c.Close());
        listener.Stop();
        Assert.True(ended, "the post waited past its timeout");
    }
}
