using System.IO;
using System.Xml;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// A file's name and bytes held in memory, sent as a file. It has no command document.
    /// </summary>
    public class TransferMemoryStreamFile : ITransferObject
    {
        public TransferMemoryStreamFile(string path)
            : this(Path.GetFileName(path), File.ReadAllBytes(path))
        {
        }

        internal TransferMemoryStreamFile(string fileName, byte[] data)
        {
            FileName = fileName;
            Stream = new MemoryStream(data, false);
        }

        public string FileName { get; }

        public MemoryStream Stream { get; }

        public XmlDocument Xml => null;
    }
}
