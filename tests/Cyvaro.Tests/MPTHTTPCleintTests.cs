/*
 * Tests MPTHTTPCleint against a local HttpListener that each test instance starts on a free
 * loopback port and that Dispose stops. A background thread serves requests one at a time. It
 * records the X-Client header and the body, answers 404 for /missing and 200 otherwise, and echoes
 * the body back behind "echo:" with an X-Server header. The tests cover synchronous sends, the
 * statuses and error numbers of failures, and the callbacks of asynchronous sends through a
 * notifier.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cyvaro.FrameWork;
using Xunit;

namespace Cyvaro.Tests
{
    public class MPTHTTPCleintTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private string receivedHeader;
        private string receivedBody;

        /// <summary>
        /// Binding to port 0 makes the system pick an unused port, which is read and released; the
        /// port is only known to be free at that moment. The unreachable-server case uses such a
        /// port with nothing listening on it.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public MPTHTTPCleintTests()
        {
            url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            // IsBackground keeps a thread blocked in GetContext from holding the test process
            // open.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    // GetContext blocks until a request arrives. Once Dispose closes the listener,
                    // it throws HttpListenerException or ObjectDisposedException, which the
                    // catches below turn into a quiet end of the thread.
                    HttpListenerContext ctx = listener.GetContext();
                    // These fields are written on the server thread and read by the test only
                    // after the client has its reply, which is sent after they are set.
                    receivedHeader = ctx.Request.Headers["X-Client"];
                    receivedBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    ctx.Response.AddHeader("X-Server", "stub");
                    byte[] reply = Encoding.ASCII.GetBytes("echo:" + receivedBody);
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, and closing the listener is what ends the Serve
            // loop.
            listener.Close();
        }

        [Fact]
        public void SendRequestPostsHeadersAndBodyAndReadsTheReply()
        {
            MPTHTTPCleint client = new MPTHTTPCleint();
            // UseSSL is set against a plain http URL. The test still expects success and, at its
            // end, no process-wide certificate validation callback left behind.
            client.UseSSL = true;
            client.AddRequestHeader("X-Client", "tests");
            client.AddRequestHeader("Content-Type", "text/plain");
            // The request goes to /orders, so the server answers 200 and echoes "echo:id=7", which
            // is what the asserts below check.
            MPTHTTPCleint.MPTHTTPCleintResponse response = client.SendRequest(url + "orders", Encoding.ASCII.GetBytes("id=7"));

            Assert.True(response.Status);
            Assert.Equal(HttpStatusCode.OK, response.HttpStatusCode);
            Assert.Equal("echo:id=7", Encoding.ASCII.GetString(response.ResponseData));
            Assert.Equal("stub", response.Headers["X-Server"]);
            Assert.Equal("tests", receivedHeader);
            Assert.Equal("id=7", receivedBody);
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);
        }

        [Fact]
        public void SendRequestReportsErrorStatusesAndFailures()
        {
            MPTHTTPCleint client = new MPTHTTPCleint();
            MPTHTTPCleint.MPTHTTPCleintResponse notFound = client.SendRequest(url + "missing", Encoding.ASCII.GetBytes("x"));
            Assert.False(notFound.Status);
            Assert.Equal(HttpStatusCode.NotFound, notFound.HttpStatusCode);

            // A freshly probed port has no listener, so the connection fails, and the client is
            // expected to report that as Gone.
            MPTHTTPCleint.MPTHTTPCleintResponse down = client.SendRequest("http://127.0.0.1:" + FreePort() + "/", null);
            Assert.False(down.Status);
            Assert.Equal(HttpStatusCode.Gone, down.HttpStatusCode);

            // An unparsable URL gives ErrorNumber -1, and a header added with a null value gives
            // -2 on the next send.
            MPTHTTPCleint.MPTHTTPCleintResponse badUrl = client.SendRequest("not a url", null);
            Assert.False(badUrl.Status);
            Assert.Equal(-1, badUrl.ErrorNumber);

            client.AddRequestHeader("X-Bad", null);
            Assert.Equal(-2, client.SendRequest(url, null).ErrorNumber);
        }

        private class Notifier : MPTHTTPCleint.IAsyncStatusNotifier
        {
            /// <summary>
            /// Either callback stores the response before Set, so once WaitOne returns, the test
            /// can read whichever field was filled.
            /// </summary>
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public MPTHTTPCleint.MPTHTTPCleintResponse Success;
            public MPTHTTPCleint.MPTHTTPCleintResponse Failure;

            public void OnRequestSuccess(MPTHTTPCleint.MPTHTTPCleintResponse Response)
            {
                Success = Response;
                Done.Set();
            }

            public void OnRequestFailed(MPTHTTPCleint.MPTHTTPCleintResponse Response)
            {
                Failure = Response;
                Done.Set();
            }
        }

        [Fact]
        public void SendRequestAsyncHandsTheReplyToTheListener()
        {
            Notifier notifier = new Notifier();
            new MPTHTTPCleint().SendRequestAsync(url, Encoding.ASCII.GetBytes("ping"), notifier);
            // WaitOne caps each wait at ten seconds, so a missing callback fails the assert
            // instead of hanging the test.
            Assert.True(notifier.Done.WaitOne(10000));
            Assert.True(notifier.Success.Status);
            Assert.Equal("echo:ping", Encoding.ASCII.GetString(notifier.Success.ResponseData));

            Notifier failed = new Notifier();
            new MPTHTTPCleint().SendRequestAsync("not a url", null, failed);
            Assert.True(failed.Done.WaitOne(10000));
            // The asynchronous path reports a bad URL as ErrorNumber 1, not the -1 that
            // SendRequest gives.
            Assert.Equal(1, failed.Failure.ErrorNumber);

            Notifier missing = new Notifier();
            new MPTHTTPCleint().SendRequestAsync(url + "missing", Encoding.ASCII.GetBytes("x"), missing);
            missing.Done.WaitOne(10000);
            // A 404 reaches OnRequestFailed, with the status code in ErrorMessage.
            Assert.Contains("404", missing.Failure.ErrorMessage);
        }
    }
}
