using System.Xml;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// A transfer object over a command document.
    /// </summary>
    public class Command : ITransferObject
    {
        public Command(XmlDocument xml)
        {
            Xml = xml;
        }

        public XmlDocument Xml { get; }
    }
}
