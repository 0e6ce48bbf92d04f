/*
 * Serves one accepted socket connection. Run reads the request headers, parses the request line,
 * sends a reply and closes the socket, so each instance is used for a single request. With a web
 * root set, plain paths are served as files from that folder, text after "?" goes to the
 * orderToAplication event, and getfile or getThisfile paths are resolved through the getFile
 * event. Without a web root, those file paths are tried first and anything else is taken from a
 * stream supplied by the getStream event. All replies go through sendText or SendStream on the
 * same socket.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;



namespace GalveVel.Web.WebServer
{
    class Serverhandling
    {
        public event orderToAplication_event orderToAplication;
        public event getFile_event getFile;
        public event getStream_event getStream;

        /// <summary>
        /// 128 KiB (131,072 bytes), used both as the FileStream buffer and as the size of each
        /// chunk sent.
        /// </summary>
        private int BufferSize = 128 * 1024;

        private Socket Sock;
        private String WebRootFolder;

        public Serverhandling(Socket sock, String webRootFolder)
        {
            Sock = sock;
            WebRootFolder = webRootFolder;
        }

        public void Run()
        {
            try
            {
                String data = getContent();
                // Splitting on both '\r' and '\n' leaves empty entries between the lines. Only the
                // request line, lines[0], is used.
                String[] lines = data.Split(Environment.NewLine.ToCharArray());
                String[] words = lines[0].Split(" ".ToCharArray());
                if (words[0] == "GET")
                {
                    // Only the part after the last slash names the file. In "GET /movies/a.avi
                    // HTTP/1.1", pos is 7 and the file looked up is "a.avi" directly in the web
                    // root.
                    int pos = words[1].LastIndexOf("/");
                    if (pos > -1)
                    {
                        SendContent(words, pos);
                    }
                    else
                    {
                        sendResponse("400 BAD REQUEST", "Url-Error");
                    }
                }
                else
                {
                    sendResponse("400 BAD REQUEST", "Only GET supported");
                }
            }
            catch (FileNotFoundException e)
            {
                sendResponse("400 BAD REQUEST", e.Message + ": " + e.FileName);
            }
            catch (Exception e)
            {
                sendResponse("400 BAD REQUEST", "Protokollfehler: " + e.Message);
            }
            // The socket is closed on every path, after the reply or after the error reply.
            Sock.Close();
        }

        private void SendContent(String[] words, int pos)
        {
            if (WebRootFolder != "")
            {
                // `&` is the non-short-circuit operator here; all three checks are plain booleans.
                if ((!words[1].Contains("?")) & (!words[1].Contains("getfile")) & (!words[1].Contains("getThisfile")))
                {
                    if (((words[1] != "/") && words[1].Length > pos))
                    {
                        String file = words[1].Substring(pos + 1);
                        if (IsInWebRoot(file) && File.Exists(WebRootFolder + "\\" + file)) sendFile(file);
                        else sendResponse("404 NOT FOUND", "File not found: " + file);
                    }
                    else
                    {
                        // A request for "/" is answered with index.html if it exists, otherwise
                        // with the literal body "Index".
                        if (File.Exists(WebRootFolder + "\\index.html")) sendFile("index.html");
                        else sendResponse("200 OK", "Index");
                    }
                }
                else
                {
                    if ((words[1].Contains("?")) & (orderToAplication != null))
                    {
                        // The handler gets the text between the first and second "?". The path
                        // before it is then dispatched again without the query, keeping the
                        // original pos.
                        String[] urlParts = words[1].Split("?".ToCharArray());
                        orderToAplication(urlParts[1]);
                        words[1] = urlParts[0];
                        SendContent(words, pos);
                    }
                    //handle function calls
                    else GetFile(words);
                }
            }
            else
            {
                //work with streams
                if (!GetFile(words))
                {
                    if (getStream != null)
                    {
                        Stream stream = null;
                        getStream(words[1], ref stream);
                        if (stream != null)
                        {
                            // SendStream closes the stream afterwards, so the handler's stream
                            // belongs to this class once it is returned.
                            SendStream(stream, words[1]);
                        }
                        else
                        {
                            sendResponse("404 NOT FOUND", "File not found: " + words[1]);
                        }
                    }
                    else sendResponse("500 SERVER ERROR", "Error in Handler-class");
                }
            }
        }

        private bool IsInWebRoot(String file)
        {
            // A colon would allow a drive-qualified path, so any name containing one is rejected
            // before resolving.
            if (file.Contains(":")) return false;
            try
            {
                // The trailing separator prevents a sibling folder such as "C:\web2" from matching
                // the root "C:\web". A name like "..\x.txt" resolves outside the root and is
                // refused.
                String root = Path.GetFullPath(WebRootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                String full = Path.GetFullPath(WebRootFolder + "\\" + file);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Names that GetFullPath cannot resolve, such as those with invalid characters,
                // count as outside the root.
                return false;
            }
        }

        private bool GetFile(String[] words)
        {
            // This check must come first: the redirect target "/getfile=42/getThisfile/a.avi" also
            // contains "getfile". Splitting it on '/' gives "getfile=42" at index 1 and "42" after
            // the '='.
            if (words[1].Contains("getThisfile"))
            {
                if (getFile != null)
                {
                    String[] urlParts = words[1].Split("/".ToCharArray());
                    String[] fileid = urlParts[1].Split("=".ToCharArray());
                    //get the filename now
                    String filenameToSend = String.Empty;
                    getFile(fileid[1], ref filenameToSend);
                    sendFile(filenameToSend);
                }
                // Returns true even without a handler, in which case nothing is sent.
                return true;
            }

            if (words[1].Contains("getfile"))
            {
                if (getFile != null)
                {
                    // "/getfile=42" splits on '=' into "/getfile" and "42". The handler turns the
                    // id into a full path, and only its file name is placed in the redirect.
                    String[] urlParts = words[1].Split("=".ToCharArray());
                    //get the filename now
                    String filenameToReDirect = String.Empty;
                    getFile(urlParts[1], ref filenameToReDirect);
                    sendRedirectGetFile(new FileInfo(filenameToReDirect).Name, urlParts[1]);
                }
                return true;
            }
            return false;
        }

        private void sendRedirectGetFile(String fileName, String fileId)
        {
            sendText("HTTP/1.0 302 Moved Temporarily");
            sendText("Server: WellatecWebserver 1.00");
            // The id and the file name are combined into a path that the getThisfile branch of
            // GetFile accepts.
            sendText("Location: /getfile=" + fileId + "/getThisfile/" + fileName);
            sendText("");
        }

        private void sendResponse(String status, String tosend)
        {
            LogConsole(status);
            sendText("HTTP/1.1 " + status);
            sendText("Server: WellatecWebserver 1.00");
            sendText("Connection: close");
            sendText("Content-Type: text/html; charset=UTF-8");
            // The count includes the newline that sendText adds after the body. "Index" therefore
            // gives 7 bytes where Environment.NewLine is CRLF.
            sendText("Content-Length: " + Encoding.UTF8.GetByteCount(tosend + Environment.NewLine));
            sendText("");
            sendText(tosend);
        }

        private void sendText(String text)
        {
            try
            {
                // Every line, headers included, ends with Environment.NewLine. Send errors are
                // ignored, so a vanished client does not interrupt the reply.
                Sock.Send(Encoding.UTF8.GetBytes(text + Environment.NewLine));
            }
            catch (Exception)
            {
            }
        }

        private void sendFile(String filename)
        {
            Stream fileStream;
            // A name with a colon is an absolute path, as getFile handlers return. Other names are
            // resolved inside the web root.
            if (filename.Contains(":"))
            {
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, false);
            }
            else
            {
                fileStream = new FileStream(WebRootFolder + "\\" + filename, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, false);
            }
            SendStream(fileStream, filename);
        }

        private void SendStream(Stream stream, String fileName)
        {
            try
            {
                LogConsole("200 OK [ " + fileName + " ]");
                sendText("HTTP/1.1 200 OK");
                sendText("Server: WellatecWebserver 1.00");
                sendText("Connection: close");
                // Names containing ".htm" cover .html as well. The root "/" is also sent as HTML.
                if (fileName.Contains(".htm") || fileName == "/")
                {
                    sendText("Content-Type: text/html; charset=UTF-8");
                }
                else
                {
                    sendText("Content-Type: application/octet-stream");
                }
                // Reading Length requires a stream that supports it, as file streams do.
                sendText("Content-Length: " + stream.Length);

                sendText("");

                long i = 0;
                while (i < stream.Length)
                {
                    int read;
                    // The position is advanced by the planned chunk before reading. A 307,200-byte
                    // stream goes out in chunks of 131,072, 131,072 and 45,056 bytes.
                    if (stream.Length - i > BufferSize)
                    {
                        read = BufferSize;
                        i += BufferSize;
                    }
                    else
                    {
                        read = (int)(stream.Length - i);
                        i = stream.Length;
                    }
                    byte[] sendData = new byte[read];
                    // Read may return fewer bytes than asked, so it is repeated until the chunk is
                    // full or a read returns 0.
                    for (int got = 0, n = 1; got < read && n > 0; got += n) n = stream.Read(sendData, got, read - got);
                    Sock.Send(sendData);
                }
            }
            catch (SocketException e)
            {
                // A client that drops the connection while the body is sent is not treated as an
                // error. Other socket errors reach Run.
                if (e.SocketErrorCode != SocketError.ConnectionAborted) throw e;
            }
            finally
            {
                // The stream is closed in every case, including streams from the getStream
                // handler.
                stream.Close();
            }
        }

        private String getContent()
        {
            String content = "";
            Thread.Sleep(10);
            // Waits up to 5 seconds for the blank line that ends the request's headers.
            Sock.ReceiveTimeout = 5000;
            // The loop continues while bytes are waiting or no blank line has been seen yet;
            // removing '\r' lets "\r\n\r\n" match as well. Asking for at least one byte makes
            // Receive block until data arrives or the timeout throws, which Run answers with 400.
            while (Sock.Available > 0 || !content.Replace("\r", "").Contains("\n\n"))
            {
                int size = Math.Max(Sock.Available, 1);
                Byte[] buffer = new Byte[size];
                size = Sock.Receive(buffer, size, SocketFlags.None);
                // Zero bytes means the client closed its side, so whatever has arrived is
                // returned.
                if (size == 0) break;
                content += Encoding.UTF8.GetString(buffer, 0, size);
                Thread.Sleep(10);
            }
            return content;
        }

        private void LogConsole(String Message)
        {
            try
            {
                // Prints the client's IP address and the message. Errors, such as a missing remote
                // endpoint, are ignored.
                Console.WriteLine(((IPEndPoint)Sock.RemoteEndPoint).Address.ToString() + " - " + Message);
            }
            catch (Exception)
            {
            }
        }
    }
}
