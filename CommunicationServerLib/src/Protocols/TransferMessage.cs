using System.IO;
using System.Text;
using System.Xml;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Writes and reads one message, so both ends speak the same: a kind byte, the message's name,
    /// the length of its body and the body (a command's XML in UTF-8, or a file's bytes).
    /// </summary>
    internal static class TransferMessage
    {
        const byte CommandKind = 1;
        const byte FileKind = 2;

        internal static void Write(BinaryWriter writer, ITransferObject transferObject)
        {
            var file = transferObject as TransferMemoryStreamFile;
            byte[] body = file != null ? file.Stream.ToArray() : Encoding.UTF8.GetBytes(transferObject.Xml.OuterXml);

            writer.Write(file != null ? FileKind : CommandKind);
            writer.Write(file != null ? file.FileName : transferObject.Xml.DocumentElement.Name);
            writer.Write(body.Length);
            writer.Write(body);
            writer.Flush();
        }

        /// <summary>
        /// Reads the rest of a message whose kind byte has been read; starting gets its name
        /// before the body is read.
        /// </summary>
        internal static ITransferObject Read(BinaryReader reader, int kind, System.Action<string> starting)
        {
            string name = reader.ReadString();
            starting(name);
            int length = reader.ReadInt32();
            if (length < 0)
            {
                throw new InvalidDataException("Invalid message length " + length);
            }

            byte[] body = reader.ReadBytes(length);
            if (body.Length < length)
            {
                throw new EndOfStreamException();
            }

            switch (kind)
            {
                case FileKind:
                    return new TransferMemoryStreamFile(name, body);
                case CommandKind:
                    var xml = new XmlDocument();
                    xml.LoadXml(Encoding.UTF8.GetString(body));
                    return new Command(xml);
                default:
                    throw new InvalidDataException("Unknown message kind " + kind);
            }
        }
    }
}
