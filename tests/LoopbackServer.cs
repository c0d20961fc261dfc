/*
 * Serves requests one at a time on a background thread. For each request it records the path and
 * Range header in Requests under a lock, calls the handler, and then closes the response. Dispose
 * closes the listener, which makes GetContext throw and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// An HTTP server on 127.0.0.1 that the tests control: each request goes to the handler.
sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public readonly List<string> Requests = new List<string>();

    public LoopbackServer(Action<HttpListenerContext> handler)
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                lock (Requests) Requests.Add(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Range"]);
                handler(context);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Port 0 makes the system pick an unused port, which is read and then freed at once.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose() { listener.Close(); }
}
