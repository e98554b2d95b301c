using System.Xml;

namespace CommunicationServer.Protocols.Interfaces
{
    /// <summary>
    /// What travels between the two ends: a command document, or a file (whose Xml is null).
    /// </summary>
    public interface ITransferObject
    {
        XmlDocument Xml { get; }
    }
}
