/*
 * Drives a real SocketListener over loopback TCP. Connect starts the listener, opens a TcpClient
 * (retrying until the listener accepts) and runs the client's receive loop on a background thread,
 * which queues each message it gets into m_Replies. Ask, and AskRaw for hand-written documents,
 * send a Command through the client; Reply then takes from the queue with a ten-second limit.
 * xUnit makes a fresh instance per test and calls Dispose afterwards, so every test starts with
 * its own listener, and Dispose must release port 9999 for the next one.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using CommunicationServer.Protocols;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServerLib;
using Xunit;

namespace CommunicationServerLib.Tests
{
    /// <summary>
    /// The listener's jobs through a real SocketListener on port 9999; one class, so they never run
    /// in parallel.
    /// </summary>
    public sealed class SocketListenerTests : IDisposable
    {
        /// <summary>
        /// An empty subclass is enough: the tests use only the write setup, sending and receiving
        /// that MessageReceiverBase provides.
        /// </summary>
        private sealed class Client : MessageReceiverBase
        {
        }

        private readonly SocketListener m_Listener = new SocketListener();
        /// <summary>
        /// This hands messages from the reader thread to the test thread; TryTake blocks until one
        /// arrives or the timeout ends.
        /// </summary>
        private readonly BlockingCollection<ITransferObject> m_Replies = new BlockingCollection<ITransferObject>();
        private readonly Client m_Client = new Client();
        private TcpClient m_TcpClient;

        /// <summary>
        /// The listener seen through its server interface, for its events and for SendMessage from
        /// the host side.
        /// </summary>
        private ITransferServerService Server => m_Listener;

        public void Dispose()
        {
            // The client closes before the listener is disposed, so the port is free when the next
            // test's listener starts.
            m_TcpClient?.Close();
            m_Listener.Dispose();
        }

        private void Connect()
        {
            m_Listener.Run();
            m_TcpClient = Open();
            var stream = m_TcpClient.GetStream();
            // This is subscribed before the reader thread starts, so no early reply is lost.
            m_Client.MessageReceived += (s, e) => m_Replies.Add(e.transferObject);
            m_Client.SetupBinaryWriter(stream);
            // When the connection closes at the end of a test, the receive loop ends with an
            // exception. Unhandled, it would end the test process even on a background thread.
            new Thread(() => { try { m_Client.ReceiveMessage(stream); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        private static TcpClient Open()
        {
            // The listener may not accept yet right after Run. Attempts 0 to 49 are caught and
            // retried 100 ms apart, about five seconds in all. If attempt 50 fails, the filter is
            // false and the SocketException reaches the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", 9999);
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private ITransferObject Ask(string commandType, string responseType, string folder = null, string name = null)
        {
            var xml = new XmlDocument();
            xml.LoadXml($"<command type='{commandType}'><response type='{responseType}' /></command>");
            if (folder != null)
            {
                var response = (XmlElement)xml.DocumentElement.FirstChild;
                response.SetAttribute("Folder", folder);
                response.SetAttribute("Name", name);
            }

            m_Client.SendMessage(new Command(xml));
            return Reply();
        }

        private ITransferObject Reply()
        {
            // Ten seconds at most, so a lost reply fails the test with "no reply" instead of
            // hanging it.
            Assert.True(m_Replies.TryTake(out var reply, 10000), "no reply");
            return reply;
        }

        private static void Wait(ManualResetEventSlim signal)
        {
            Assert.True(signal.Wait(10000));
        }

        [Fact]
        public void ClientConnectingAndLeavingRaisesConnectedAndDisconnected()
        {
            var connected = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            Server.Connected += (s, e) => connected.Set();
            Server.Disconnected += (s, e) => disconnected.Set();

            Connect();
            Wait(connected);
            Assert.False(disconnected.IsSet);
            m_TcpClient.Close();
            Wait(disconnected);
        }

        [Fact]
        public void TerminalInfoRequestComesBack()
        {
            Connect();
            var reply = Ask("Response", "TerminalInfo");
            // The test expects a TerminalInfo request to come back exactly as it was sent.
            Assert.Equal("<command type=\"Response\"><response type=\"TerminalInfo\" /></command>", reply.Xml.OuterXml);
        }

        [Fact]
        public void FileBackupSendsTheFileOrFileNotFound()
        {
            // The same file is written twice, once in the temp folder and once in its "served"
            // subfolder. Only "served" is the BackupFolder, so the last request can test the
            // folder check with a file that does exist.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "backup.txt"), "saved text");
            m_Listener.BackupFolder = Path.Combine(folder, "served");
            Directory.CreateDirectory(m_Listener.BackupFolder);
            File.WriteAllText(Path.Combine(m_Listener.BackupFolder, "backup.txt"), "saved text");
            Connect();

            var file = Assert.IsType<TransferMemoryStreamFile>(Ask("Response", "FileBackup", m_Listener.BackupFolder, "backup.txt"));
            // A file reply carries no XML; its name and contents come in the
            // TransferMemoryStreamFile itself.
            Assert.Null(file.Xml);
            Assert.Equal("backup.txt", file.FileName);
            Assert.Equal("saved text", Encoding.UTF8.GetString(file.Stream.ToArray()));

            var missing = Ask("Response", "FileBackup", m_Listener.BackupFolder, "gone.txt");
            Assert.Equal("File not found", missing.Xml.DocumentElement.GetAttribute("Error"));
            // The error reply keeps the requested Name on the response element, so the client can
            // tell which file failed.
            Assert.Equal("gone.txt", missing.Xml.DocumentElement.FirstChild.Attributes["Name"].Value);

            // A file outside the backup folder is not sent.
            var outside = Ask("Response", "FileBackup", folder, "backup.txt");
            Assert.Equal("File not found", outside.Xml.DocumentElement.GetAttribute("Error"));
        }

        [Fact]
        public void OtherResponseComesBackAndNonResponseGetsNoReply()
        {
            Connect();
            // A command whose type is not Response gets no reply within AskRaw's 500 ms window.
            // The returned text is only the document as sent.
            Assert.Equal("<command type=\"Other\" />", AskRaw("<command type=\"Other\" />", expectReply: false));
            var reply = Ask("Response", "Status");
            // A response type with no handling of its own, such as Status, is expected back
            // unchanged.
            Assert.Equal("Status", reply.Xml.DocumentElement.FirstChild.Attributes["type"].Value);
        }

        private string AskRaw(string commandXml, bool expectReply)
        {
            var xml = new XmlDocument();
            xml.LoadXml(commandXml);
            m_Client.SendMessage(new Command(xml));
            // With expectReply false this waits the full 500 ms and passes only if nothing
            // arrived.
            Assert.Equal(expectReply, m_Replies.TryTake(out _, 500));
            return xml.OuterXml;
        }

        [Fact]
        public void HostGetsMessageEventsAndErrorsAndItsMessagesReachTheClient()
        {
            string receiving = null;
            ITransferObject received = null;
            Exception error = null;
            var errorRaised = new ManualResetEventSlim();
            // The test expects e.obj to be the header string read before the body, here "command".
            Server.MessageReceiving += (s, e) => receiving = (string)e.obj;
            var receivedRaised = new ManualResetEventSlim();
            Server.MessageReceived += (s, e) => { received = e.transferObject; receivedRaised.Set(); };
            Server.Error += (s, e) => { error = e.exception; errorRaised.Set(); };
            Connect();

            Ask("Response", "TerminalInfo");
            Wait(receivedRaised);
            Assert.Equal("command", receiving);
            Assert.Equal("TerminalInfo", received.Xml.DocumentElement.FirstChild.Attributes["type"].Value);

            var note = new XmlDocument();
            note.LoadXml("<note text='from host' />");
            Server.SendMessage(new Command(note));
            // A message from the host is expected at the client unchanged.
            Assert.Equal(note.OuterXml, Reply().Xml.OuterXml);

            // A body that is not XML raises Error; reading goes on with the next message.
            var writer = new BinaryWriter(m_TcpClient.GetStream());
            // This writes one message by hand: a byte of 1, the length-prefixed string "command",
            // a four-byte length of 3, then three bytes of body. The body "<a " is not well-formed
            // XML, so loading it raises XmlException.
            writer.Write((byte)1);
            writer.Write("command");
            writer.Write(3);
            writer.Write(Encoding.UTF8.GetBytes("<a "));
            writer.Flush();
            Wait(errorRaised);
            Assert.IsType<XmlException>(error);
            // Ask asserts that a reply arrives, so the connection is still read after the Error.
            Ask("Response", "TerminalInfo");
        }

        [Fact]
        public void TruncatedMessageRaisesErrorAndEndsTheConnection()
        {
            var errorRaised = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            Exception error = null;
            Server.Error += (s, e) => { error = e.exception; errorRaised.Set(); };
            Server.Disconnected += (s, e) => disconnected.Set();
            Connect();

            var writer = new BinaryWriter(m_TcpClient.GetStream());
            writer.Write((byte)1);
            writer.Write("command");
            // The header promises 100 body bytes, but only 10 are sent before the send side shuts.
            // The listener's read hits end of stream, and the test expects EndOfStreamException
            // followed by Disconnected.
            writer.Write(100);
            writer.Write(new byte[10]);
            writer.Flush();
            m_TcpClient.Client.Shutdown(SocketShutdown.Send);

            Wait(errorRaised);
            Assert.IsType<EndOfStreamException>(error);
            Wait(disconnected);
        }

        [Fact]
        public void CloseAndDisposeFreeThePort()
        {
            Connect();
            Ask("Response", "TerminalInfo");
            // Close while a client is still connected must still free the port, or the second
            // listener below could not accept.
            m_Listener.Close();

            // Open retries until this second listener accepts; the using block disposes it at its
            // end.
            using (var second = new SocketListener())
            {
                second.Run();
                using (var client = Open())
                {
                    Assert.True(client.Connected);
                }
            }

            // Disposed above: the port is free once more.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 9999);
            // Start throws SocketException if port 9999 is still held, so getting past it shows
            // that disposing the second listener freed the port.
            listener.Start();
            listener.Stop();
        }
    }
}
