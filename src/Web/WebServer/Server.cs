/*
 * Runs a small TCP server on a background thread. A listening socket accepts one connection at a
 * time and hands each accepted client to a Serverhandling object, whose three callbacks are
 * relayed to this class's public events. The worker loop and the accept callback coordinate
 * through two flags: ServerRunning ends the loop, and nextConnection asks the loop to start the
 * next asynchronous accept. Start launches the thread created in the constructor, and Stop clears
 * the running flag and waits for the loop to close the socket.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;

namespace GalveVel.Web.WebServer
{
    /// <summary>
    /// Einer einfacher Webserver basierend auf TCP/IP.
    /// </summary>
    public class Server
    {
        private int _Port;
        private int _Backlog;
        private Thread MyClientThread = null;
        private string ServerRootPath = string.Empty;
        private bool ServerRunning = true;
        /// <summary>
        /// Private backing delegates for the public events below, whose accessors add and remove
        /// handlers on them explicitly.
        /// </summary>
        private event applicationOrder_event ApplicationOrderEvent;
        private event fileGet_event GetFileEvent;
        private event streamGet_event GetStreamEvent;
        public event applicationOrder_event ApplicationOrder
        {
            add
            {
                ApplicationOrderEvent = (applicationOrder_event)System.Delegate.Combine(ApplicationOrderEvent, value);
            }
            remove
            {
                ApplicationOrderEvent = (applicationOrder_event)System.Delegate.Remove(ApplicationOrderEvent, value);
            }
        }
        public event fileGet_event GetFile
        {
            add
            {
                GetFileEvent = (fileGet_event)System.Delegate.Combine(GetFileEvent, value);
            }
            remove
            {
                GetFileEvent = (fileGet_event)System.Delegate.Remove(GetFileEvent, value);
            }
        }
        public event streamGet_event GetStream
        {
            add
            {
                GetStreamEvent = (streamGet_event)System.Delegate.Combine(GetStreamEvent, value);
            }
            remove
            {
                GetStreamEvent = (streamGet_event)System.Delegate.Remove(GetStreamEvent, value);
            }
        }
        /// <summary>
        /// Set by the accept callback once a client has been handed off; the worker loop clears it
        /// after starting the next accept, so at most one accept is pending at a time.
        /// </summary>
        private bool nextConnection = false;
        /// <summary>
        /// Erzeugt eine Instanz des Webservers.
        /// </summary>
        /// <param name="Port">Port, der im Netzwerk verwendet werden soll. Standard ist 80.</param>
        /// <param name="Backlog">Anzahl der maximal erlaubten Verbindungen. Standard ist 5.</param>
        public Server(int Port, int Backlog)
        {
            _Port = Port;
            _Backlog = Backlog;

            // The thread is created here but not started, and a Thread can be started only once,
            // so each instance supports a single Start.
            MyClientThread = new Thread(new ThreadStart(this.StartServer));
        }
        public Server(int Port, int Backlog, string serverRootPath)
        {
            _Port = Port;
            _Backlog = Backlog;
            // Passed to each Serverhandling; the constructor without this argument leaves it as an
            // empty string.
            ServerRootPath = serverRootPath;

            MyClientThread = new Thread(new ThreadStart(this.StartServer));
        }

        // Startroutine für den Serverthread
        /// <summary>
        /// Startet den Server in einem neuen Thread
        /// </summary>
        public void Start()
        {
            MyClientThread.Start();
        }

        /// <summary>
        /// Terminiert den Thread und stopt das lauschen auf dem Port.
        /// </summary>
        public void Stop()
        {
            ServerRunning = false;
            // Join blocks until the worker loop sees the cleared flag on its next poll and closes
            // the listening socket.
            MyClientThread.Join();
        }

        /// <summary>
        /// Startet den Server
        /// </summary>
        private void StartServer()
        {
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            sock.Bind(new IPEndPoint(IPAddress.Any, _Port));
            sock.Listen(_Backlog);
            // IPAddress.Any accepts connections on every local IPv4 interface.
            sock.BeginAccept(new AsyncCallback(this.e_Completed), sock);

            while (ServerRunning == true)
            {
                // Polls every millisecond instead of waiting on a signal; follow-up accepts are
                // requested only here, on the worker thread.
                System.Threading.Thread.Sleep(1);
                if (nextConnection == true)
                {
                    sock.BeginAccept(new AsyncCallback(this.e_Completed), sock);
                    nextConnection = false;
                }
            }
            sock.Close();
        }

        // Eingehenden Verbindungen abarbeiten
        /// <summary>
        /// Erstellt das Handling für einen Request des Clients.
        /// </summary>
        /// <param name="ar">Abarbeitungsstatus-Objekt</param>
        private void e_Completed(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            // Once the server is stopping, the callback returns before EndAccept and hands no
            // client to Serverhandling.
            if (!ServerRunning) return;
            Socket client = socket.EndAccept(ar);

            // Ein "Serverhandling" erstellen, der die Verarbeitung des Requests übernimmt
            Serverhandling handling = new Serverhandling(client, this.ServerRootPath);
            handling.orderToAplication += new orderToAplication_event(GetApplicationOrderByUser);
            handling.getFile += new getFile_event(handling_getFile);
            handling.getStream += new getStream_event(handling_getStream);
            handling.Run();

            // Set only after Run returns, so the next accept is not requested before this client's
            // handling has been started.
            nextConnection = true;
        }

        void handling_getStream(string s, ref System.IO.Stream Stream)
        {
            if (GetStreamEvent != null)
            {
                // Passing by ref lets a subscriber supply the stream that Serverhandling then
                // reads back; with several subscribers, each one sees the value the previous one
                // left.
                GetStreamEvent(s, ref  Stream);
            }
        }

        void handling_getFile(string s, ref string filePath)
        {
            if (GetFileEvent != null)
            {
                // A subscriber can replace filePath for the requested name s; with no subscriber,
                // the value from Serverhandling is left unchanged.
                GetFileEvent(s, ref filePath);
            }
        }
        void GetApplicationOrderByUser(string order)
        {
            if (this.ApplicationOrderEvent != null)
            {
                // Called with the order text from Serverhandling and passed on unchanged to every
                // ApplicationOrder subscriber.
                ApplicationOrderEvent(order);
            }
        }

    }

}
