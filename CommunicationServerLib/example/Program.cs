/*
 * Runs a listener and a client in one process and prints what each side sees. The client connects
 * over loopback with retries and sends three requests through a MessageReceiverBase. A background
 * thread reads the replies, and a BlockingCollection passes them to the main thread. The writer
 * must be set up before any send, and the socket is half-closed only after three replies.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using CommunicationServer.Protocols;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServerLib;

namespace CommunicationServerLib.Example
{
    /// <summary>
    /// Hosts a SocketListener, then asks it as a client for terminal info, the file named on the
    /// command line (folder, file) and a file that is not there, printing every event and reply.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Adds nothing; it exists because MessageReceiverBase is abstract and cannot be created
        /// directly.
        /// </summary>
        private sealed class Client : MessageReceiverBase
        {
        }

        private static int Main(string[] args)
        {
            // Anything but exactly two arguments prints the usage and exits with code 1.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe <folder> <file>");
                return 1;
            }

            using (var listener = new SocketListener { BackupFolder = args[0] })
            {
                ITransferServerService server = listener;
                server.Connected += (s, e) => Console.WriteLine("host: client connected");
                server.Disconnected += (s, e) => Console.WriteLine("host: client disconnected");
                server.MessageReceiving += (s, e) => Console.WriteLine("host: receiving " + e.obj);
                server.MessageReceived += (s, e) => Console.WriteLine("host: received " + e.transferObject.Xml?.OuterXml);
                server.Error += (s, e) => Console.WriteLine("host: error " + e.exception.Message);
                listener.Run();

                // Connect retries, so the client still gets in if the listener is not yet
                // accepting.
                using (var tcpClient = Connect())
                using (var stream = tcpClient.GetStream())
                {
                    var client = new Client();
                    var replies = new BlockingCollection<ITransferObject>();
                    // This handler runs on the reading thread, so replies go into the collection
                    // for the main thread to take.
                    client.MessageReceived += (s, e) => replies.Add(e.transferObject);
                    // SendMessage writes through the writer set here, so this comes before the
                    // first send.
                    client.SetupBinaryWriter(stream);
                    var reading = new Thread(() => client.ReceiveMessage(stream));
                    reading.Start();

                    client.SendMessage(Request(CommandTypes.TerminalInfo, null, null));
                    client.SendMessage(Request(CommandTypes.FileBackup, args[0], args[1]));
                    // The appended suffix names a file that should not exist, and a reply is still
                    // awaited for it.
                    client.SendMessage(Request(CommandTypes.FileBackup, args[0], args[1] + ".missing"));
                    for (int i = 0; i < 3; i++)
                    {
                        // Waits up to 10000 ms for each reply; a missing one exits with code 1.
                        if (!replies.TryTake(out var reply, 10000))
                        {
                            Console.WriteLine("no reply");
                            return 1;
                        }

                        // A file reply is shown as the UTF-8 text of its bytes, and any other
                        // reply as its XML.
                        Console.WriteLine(reply is TransferMemoryStreamFile file
                            ? "reply: file " + file.FileName + ": " + Encoding.UTF8.GetString(file.Stream.ToArray())
                            : "reply: " + reply.Xml.OuterXml);
                    }

                    // Ends the conversation: the server closes its side, and reading ends.
                    tcpClient.Client.Shutdown(SocketShutdown.Send);
                    // Returns once ReceiveMessage sees the stream end.
                    reading.Join();
                }

                listener.Close();
            }

            return 0;
        }

        private static TcpClient Connect()
        {
            // The filter lets attempts 0 to 49 fail and retry after 100 ms, about five seconds in
            // all; failure on attempt 50 throws to the caller.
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

        private static Command Request(CommandTypes type, string folder, string name)
        {
            var xml = new XmlDocument();
            var command = xml.AppendChild(xml.CreateElement(CommandEnum.command.ToString())) as XmlElement;
            // The root always has type Response, and the requested type goes on the inner response
            // element, as CommandParser.ResponseType reads it.
            command.SetAttribute("type", CommandTypes.Response.ToString());
            var response = command.AppendChild(xml.CreateElement(CommandEnum.response.ToString())) as XmlElement;
            response.SetAttribute("type", type.ToString());
            // TerminalInfo passes no folder, so its request carries no Folder or Name attribute.
            if (folder != null)
            {
                response.SetAttribute("Folder", folder);
                response.SetAttribute("Name", name);
            }

            return new Command(xml);
        }
    }
}
