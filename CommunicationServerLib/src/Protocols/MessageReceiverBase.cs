using System;
using System.IO;
using System.Text;
using System.Xml;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;
using ErrorEventArgs = CommunicationServer.Protocols.Interfaces.Events.ErrorEventArgs;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// One end of a connection: reads messages from a stream and raises them as events, and sends
    /// messages on the stream set up by SetupBinaryWriter.
    /// </summary>
    public abstract class MessageReceiverBase : ITransferServerService
    {
        private readonly object m_WriteLock = new object();
        private BinaryWriter m_Writer;

        public event EventHandler<ObjectEventArgs> MessageReceiving;
        public event EventHandler<MessageEventArgs> MessageReceived;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public void SetupBinaryWriter(Stream stream)
        {
            lock (m_WriteLock)
            {
                m_Writer = new BinaryWriter(stream, Encoding.UTF8, true);
            }
        }

        public void SendMessage(ITransferObject transferObject)
        {
            lock (m_WriteLock)
            {
                TransferMessage.Write(m_Writer, transferObject);
            }
        }

        /// <summary>
        /// Reads messages until the stream ends. A message that cannot be read raises Error; reading
        /// goes on after a malformed document, and stops where the stream itself is broken.
        /// </summary>
        public void ReceiveMessage(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8, true);
            int kind;
            while ((kind = stream.ReadByte()) != -1)
            {
                ITransferObject transferObject;
                try
                {
                    transferObject = TransferMessage.Read(reader, kind, name => MessageReceiving?.Invoke(this, new ObjectEventArgs(name)));
                }
                catch (XmlException ex)
                {
                    FireError(ex);
                    continue;
                }
                catch (Exception ex) when (ex is EndOfStreamException || ex is InvalidDataException)
                {
                    FireError(ex);
                    return;
                }

                MessageReceived?.Invoke(this, new MessageEventArgs(transferObject));
            }
        }

        public void FireConnected()
        {
            Connected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The reason is not passed on: Disconnected carries no arguments.
        /// </summary>
        public void FireDisconnected(string reason)
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        internal void FireError(Exception exception)
        {
            Error?.Invoke(this, new ErrorEventArgs(exception));
        }
    }
}
