using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace TorvaNix.Tests
{
    /// <summary>
    /// Serves the given files by path from 127.0.0.1 at a free port; any other path gets 404.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, byte[]> _files;

        public LoopbackServer(Dictionary<string, byte[]> files)
        {
            _files = files;
            // A port that the system gives and that is free again once the probe stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Root);
            _listener.Start();
            _listener.BeginGetContext(Serve, null);
        }

        public string Root { get; private set; }

        void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }

            byte[] body;
            if (_files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                context.Response.OutputStream.Write(body, 0, body.Length);
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
