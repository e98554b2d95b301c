/*
 * Accepts TCP connections on port 9999 on every local interface from a background thread and hands
 * each accepted socket to one SocketServer that it owns. Run must be called once after
 * construction to start that thread, and Close or Dispose aborts it and stops the listener. The
 * interface events, SendMessage and BackupFolder all pass straight through to the same
 * SocketServer, so handlers attached here see the messages, errors and connections of every
 * client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;

namespace CommunicationServerLib
{
    public class SocketListener : ITransferServerService, IDisposable
    {
        Thread m_Thread;
        TcpListener m_Listener;
        readonly SocketServer m_SocketServer;

        public SocketListener()
        {
            m_SocketServer = new SocketServer();
            // The thread is only created here; Run starts it, so a second Run, or a Run after
            // Close has set the field to null, throws instead of listening again.
            m_Thread = new Thread(WaitForConnection);
            // A background thread does not keep the process alive once the host's foreground
            // threads end.
            m_Thread.IsBackground = true;
        }

        public void Run()
        {
            m_Thread.Start();
        }

        /// <summary>
        /// Typed as the interface so the explicit event accessors below can reach SocketServer's
        /// events and SendMessage.
        /// </summary>
        protected ITransferServerService Server { get { return m_SocketServer; } }

        /// <summary>
        /// The folder whose files a file backup may send; none are sent while it is not set.
        /// </summary>
        public string BackupFolder
        {
            get { return m_SocketServer.BackupFolder; }
            set { m_SocketServer.BackupFolder = value; }
        }

        public void Close()
        {
            // The thread field is cleared before the listener is stopped, so the catch in
            // WaitForConnection finds it null and raises no Error for the shutdown.
            KillThread();
            KillListener();
        }

        void KillListener()
        {
            // The null checks let Close run more than once; later calls do nothing.
            if (m_Listener == null) return;
            m_Listener.Stop();
            m_Listener = null;
        }

        void KillThread()
        {
            if (m_Thread == null) return;
            m_Thread.Abort();
            m_Thread = null;
        }

        private void WaitForConnection()
        {
            // The listener is created on the background thread, so a Close that comes before this
            // line finds no listener to stop.
            m_Listener = new TcpListener(IPAddress.Any, 9999);

            try
            {
                m_Listener.Start();

                // The loop ends only through an exception.
                while (true)
                {
                    Socket socket = m_Listener.AcceptSocket();
                    // ConnectionRequest starts a thread for the socket and returns at once, so
                    // accepting resumes without waiting for that client.
                    m_SocketServer.ConnectionRequest(socket, m_Listener);
                }
            }
            catch (SocketException ex)
            {
                // A port in use or a failed accept reaches the host; Close stopping the listener does not.
                if (m_Thread != null) m_SocketServer.FireError(ex);
            }
        }

        #region ITransferServerService Members
        #region Events
        event EventHandler<ObjectEventArgs> ITransferServerService.MessageReceiving
        {
            add { this.Server.MessageReceiving += value; }
            remove { this.Server.MessageReceiving -= value; }
        }
        event EventHandler<MessageEventArgs> ITransferServerService.MessageReceived
        {
            add { this.Server.MessageReceived += value; }
            remove { this.Server.MessageReceived -= value; }
        }

        event EventHandler<ErrorEventArgs> ITransferServerService.Error
        {
            add { this.Server.Error += value; }
            remove { this.Server.Error -= value; }
        }
        event EventHandler ITransferServerService.Disconnected
        {
            add { this.Server.Disconnected += value; }
            remove { this.Server.Disconnected -= value; }
        }
        event EventHandler ITransferServerService.Connected
        {
            add { this.Server.Connected += value; }
            remove { this.Server.Connected -= value; }
        }
        #endregion
        #region Functions
        void ITransferServerService.SendMessage(ITransferObject transferObject)
        {
            Server.SendMessage(transferObject);
        }
        #endregion
        #endregion

        #region Implementing IDisposable

        /// <summary>
        /// Only disposing true closes; with false the thread and listener are left as they are.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing) Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
