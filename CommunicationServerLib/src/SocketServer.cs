/*
 * Serves each accepted socket on its own background thread, raising Connected, reading messages
 * from the stream, and raising Disconnected once reading ends. It subscribes to its own
 * MessageReceived event and replies only to messages whose Xml parses as a Response command. For a
 * FileBackup response it sends a file resolved inside BackupFolder, or the command with an error
 * set when none is found. TerminalInfo and every other response type get the parsed command
 * document sent back.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using CommunicationServer.Protocols;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;
using System.IO;

namespace CommunicationServerLib
{
    public class SocketServer : MessageReceiverBase
    {
        private Thread m_Thread;

        internal SocketServer()
        {
            // Host handlers attached through the listener receive this same event, so they see the
            // same messages this server replies to.
            this.MessageReceived += OnSocketServerMessageReceived;
        }

        internal string BackupFolder { get; set; }

        private void OnSocketServerMessageReceived(object sender, MessageEventArgs e)
        {
            ITransferObject transferObject = e.transferObject;
            // Messages with no Xml get no reply.
            if (transferObject.Xml == null)
            {
                return;
            }
            else
            {
                var xmlDoc = transferObject.Xml;
                var cmdParser = new CommandParser(ref xmlDoc);
                ITransferObject responseMsg = null;
                // Commands that are not responses are parsed but get no reply.
                if (cmdParser.CommandType == CommandTypes.Response)
                {
                    switch (cmdParser.ResponseType)
                    {
                        case CommandTypes.TerminalInfo:
                            responseMsg = GetTerminalInfoResponse(cmdParser);
                            break;
                        case CommandTypes.FileBackup:
                            responseMsg = GetFileBackupResponse(cmdParser);
                            break;
                        default:
                            responseMsg = new Command(cmdParser.GetCommandDocument());
                            break;


                    }
                    SendMessage(responseMsg);

                }
            }
        }

        private ITransferObject GetFileBackupResponse(CommandParser commandParser)
        {
            // Both attributes are read from the element named by CommandEnum.response; if either
            // is null, Path.Combine throws ArgumentNullException.
            var folderName = commandParser.GetCommandAttribute(CommandEnum.response.ToString(), "Folder");
            var fileName = commandParser.GetCommandAttribute(CommandEnum.response.ToString(),"Name");

            // Folder and Name are taken inside BackupFolder: a file outside it is not found, and
            // no file is while BackupFolder is not set.
            string backupFolder = BackupFolder == null ? null : Path.GetFullPath(BackupFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // With BackupFolder "C:\backup" and Folder "logs", Name "a.txt", the result is
            // "C:\backup\logs\a.txt" and passes the check. A Name of "..\..\x" resolves to "C:\x"
            // and fails it, and the trailing separator keeps "C:\backup2" from matching.
            string fullfilename = backupFolder == null ? null : Path.GetFullPath(Path.Combine(backupFolder, folderName, fileName));
            if (fullfilename != null && fullfilename.StartsWith(backupFolder, StringComparison.OrdinalIgnoreCase) && File.Exists(fullfilename))
            {
                return new TransferMemoryStreamFile(fullfilename);
            }
            else
            {
                // The error is set on the parser before the document is rebuilt, so the reply
                // carries it.
                commandParser.Error = "File not found";
                return new Command(commandParser.GetCommandDocument());
            }
        }

        private static ITransferObject GetTerminalInfoResponse(CommandParser commandParser)
        {
            return new Command(commandParser.GetCommandDocument());
        }

        private void Execute(Socket clientSocket)
        {
            using (Stream networkStream = new NetworkStream(clientSocket))
            {
                // The writer is set up on the stream before Connected fires, so a handler can
                // already send.
                SetupBinaryWriter(networkStream);

                FireConnected();

                try
                {
                    try
                    {
                        // This blocks until reading stops. An IOException from the stream, such as
                        // a dropped connection, is swallowed and treated as a normal disconnect.
                        ReceiveMessage(networkStream);
                    }
                    catch (IOException)
                    {
                    }
                }
                finally
                {
                    // The finally closes the socket and raises Disconnected even when another
                    // exception escapes, and that exception still propagates afterwards.
                    clientSocket.Close();
                    FireDisconnected("");
                }
            } // Dispose stream
        }

        internal void ConnectionRequest(Socket socket, TcpListener listener)
        {
            // Each connection gets its own thread; the field keeps only the most recent one.
            m_Thread = new Thread(delegate() { Execute(socket); });
            m_Thread.Name = "SocketServerBackground";
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

    }
}
