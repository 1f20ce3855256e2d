/*
 * Runs an HttpListener on a loopback port chosen at start. A background thread hands each request
 * to the test's handler and then closes the response so the client gets its answer. Dispose closes
 * the listener, which ends the thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NorlaLia.Tests
{
    /// <summary>
    /// Serves pages on 127.0.0.1 for the length of a test; the handler writes each answer.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public LocalServer(Action<HttpListenerContext> handler)
        {
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(delegate()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Closing the listener makes the waiting GetContext throw, and that is how the
                    // thread ends.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    handler(context);
                    // The handler runs on this thread before the close, so any values it stores
                    // are set by the time the client's call returns.
                    context.Response.Close();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public string Url { get; private set; }

        public static void Write(HttpListenerContext context, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public static string UnusedUrl()
        {
            return "http://127.0.0.1:" + FreePort() + "/";
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port. The probe is stopped at once, which leaves
            // the port unused for the listener, or for nothing in the case of UnusedUrl.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
