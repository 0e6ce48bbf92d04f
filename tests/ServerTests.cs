/*
 * xUnit tests drive a Server over raw TCP on loopback, each test on its own fixed port and most
 * with a fresh temporary web root. Request and Get send a bare HTTP/1.0 request, then split the
 * reply into head and body. Each test starts the server, sends requests, asserts on status lines,
 * headers and bodies, and stops the server, in a finally block wherever assertions could fail
 * first. The tests cover static files, error replies, the ApplicationOrder, GetFile and GetStream
 * events, and Stop.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GalveVel.Web.WebServer;
using Xunit;

namespace GalveVel.Tests
{
    public class ServerTests
    {
        // Sends one request to 127.0.0.1 and returns the head (status line and headers) and the body of the answer.
        static string Request(int port, string requestLine, out byte[] body, int delay = 0)
        {
            TcpClient client = new TcpClient();
            // Connecting is retried while the server may still be starting: tries 0 to 49 are
            // caught and followed by a 100 ms sleep, and the 51st failure lets the SocketException
            // escape, so the wait is about five seconds at most.
            for (int tries = 0; !client.Connected; tries++)
            {
                try { client.Connect("127.0.0.1", port); }
                catch (SocketException) when (tries < 50) { Thread.Sleep(100); }
            }
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                // Without this timeout, CopyTo could block forever if the server never closed the
                // connection.
                stream.ReadTimeout = 5000;
                // Waits after connecting but before sending, so a test can check that a late
                // request is still served.
                Thread.Sleep(delay);
                // The request has no headers, only the request line and the empty line that ends
                // the head.
                byte[] request = Encoding.ASCII.GetBytes(requestLine + " HTTP/1.0\r\n\r\n");
                stream.Write(request, 0, request.Length);
                MemoryStream answer = new MemoryStream();
                // Reads until the server closes the connection, so the whole answer must be
                // followed by a close.
                stream.CopyTo(answer);
                byte[] all = answer.ToArray();
                string text = Encoding.UTF8.GetString(all);
                string separator = Environment.NewLine + Environment.NewLine;
                int headEnd = text.IndexOf(separator);
                // The body offset is counted in bytes, not characters, because UTF-8 characters
                // can take several bytes. For example, a 15-character ASCII head plus the four
                // bytes of "\r\n\r\n" puts the body at byte 19.
                int bodyStart = Encoding.UTF8.GetByteCount(text.Substring(0, headEnd + separator.Length));
                body = new byte[all.Length - bodyStart];
                Array.Copy(all, bodyStart, body, 0, body.Length);
                return text.Substring(0, headEnd);
            }
        }

        static string Get(int port, string path, out string body)
        {
            byte[] bytes;
            string head = Request(port, "GET " + path, out bytes);
            // TrimEnd drops trailing line breaks, so bodies can be compared with the exact file
            // text.
            body = Encoding.UTF8.GetString(bytes).TrimEnd();
            return head;
        }

        /// <summary>
        /// Arguments alternate between a file name and its content, so an odd count throws
        /// IndexOutOfRangeException at the last name.
        /// </summary>
        static string WebRoot(params string[] namesAndContents)
        {
            // A new GUID folder keeps tests from sharing or seeing each other's files.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(root);
            for (int i = 0; i < namesAndContents.Length; i += 2)
                File.WriteAllText(Path.Combine(root, namesAndContents[i]), namesAndContents[i + 1]);
            return root;
        }

        [Fact]
        public void Start_ServesIndexAndFilesOfWebRoot()
        {
            Server server = new Server(38101, 5, WebRoot("index.html", "<p>home</p>", "data.txt", "payload"));
            server.Start();
            try
            {
                string body;
                string head = Get(38101, "/", out body);
                Assert.StartsWith("HTTP/1.1 200 OK", head);
                Assert.Contains("Content-Type: text/html", head);
                Assert.Equal("<p>home</p>", body);

                head = Get(38101, "/data.txt", out body);
                Assert.Contains("Content-Type: application/octet-stream", head);
                Assert.Equal("payload", body);

                byte[] bytes;
                // The same file is requested again, this time after a 200 ms pause before sending.
                Request(38101, "GET /data.txt", out bytes, 200);
                Assert.Equal("payload", Encoding.UTF8.GetString(bytes).TrimEnd());

                // A zero linger time makes Close send a TCP reset instead of a normal close. The
                // next Get checks that the server still answers after such a connection.
                TcpClient reset = new TcpClient("127.0.0.1", 38101) { LingerState = new LingerOption(true, 0) };
                reset.Close();
                Get(38101, "/data.txt", out body);
                Assert.Equal("payload", body);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void Start_AnswersMissingFileAndOtherMethodsWithErrors()
        {
            Server server = new Server(38102, 5, WebRoot());
            server.Start();
            try
            {
                string body;
                // With an empty web root, "/" still answers with the text "Index".
                Get(38102, "/", out body);
                Assert.Equal("Index", body);

                string head = Get(38102, "/missing.txt", out body);
                Assert.StartsWith("HTTP/1.1 404 NOT FOUND", head);
                Assert.Equal("File not found: missing.txt", body);

                byte[] bytes;
                head = Request(38102, "POST /", out bytes);
                Assert.StartsWith("HTTP/1.1 400 BAD REQUEST", head);
                Assert.Equal("Only GET supported", Encoding.UTF8.GetString(bytes).TrimEnd());
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ApplicationOrder_IsRaisedAndPageStillSent()
        {
            Server server = new Server(38103, 5, WebRoot("page.html", "<p>page</p>"));
            string order = null;
            // The handler stores the text after "?" in the request path.
            server.ApplicationOrder += s => order = s;
            server.Start();
            try
            {
                string body;
                Get(38103, "/page.html?play", out body);

                Assert.Equal("play", order);
                Assert.Equal("<p>page</p>", body);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GetFile_RedirectsToFileNameAndSendsFile()
        {
            Server server = new Server(38104, 5, WebRoot("movie.bin", "bytes of the movie"));
            // Only id "42" is mapped to a file; any other id gets null.
            server.GetFile += (string id, ref string filePath) => filePath = id == "42" ? "movie.bin" : null;
            server.Start();
            try
            {
                string body;
                string head = Get(38104, "/getfile=42", out body);
                Assert.StartsWith("HTTP/1.0 302", head);
                Assert.Contains("Location: /getfile=42/getThisfile/movie.bin", head);

                // Requesting the Location path returns the file content.
                Get(38104, "/getfile=42/getThisfile/movie.bin", out body);
                Assert.Equal("bytes of the movie", body);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GetStream_SendsHandlersStreamOr404()
        {
            // This server is built without a web root, so answers here come only from GetStream.
            Server server = new Server(38105, 5);
            server.GetStream += (string request, ref Stream stream) =>
            {
                // For other paths the stream stays unset, and the server then answers 404.
                if (request == "/live") stream = new MemoryStream(Encoding.UTF8.GetBytes("stream data"));
            };
            server.Start();
            try
            {
                string body;
                Get(38105, "/live", out body);
                Assert.Equal("stream data", body);

                string head = Get(38105, "/other", out body);
                Assert.StartsWith("HTTP/1.1 404 NOT FOUND", head);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void Stop_EndsListening()
        {
            Server server = new Server(38106, 5, WebRoot());
            server.Start();
            string body;
            Get(38106, "/", out body);

            server.Stop();

            // After Stop, nothing listens on the port, so a new connection fails.
            Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", 38106));
        }
    }
}
