using System;
using System.Xml;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Reads and edits a command document (layout in <see cref="CommandEnum"/>).
    /// </summary>
    public class CommandParser
    {
        private const string TypeAttribute = "type";
        private const string ErrorAttribute = "Error";
        private readonly XmlDocument m_Document;

        public CommandParser(ref XmlDocument document)
        {
            m_Document = document;
        }

        public CommandTypes CommandType => ParseType(m_Document.DocumentElement?.GetAttribute(TypeAttribute));

        public CommandTypes ResponseType => ParseType(GetCommandAttribute(CommandEnum.response.ToString(), TypeAttribute));

        /// <summary>
        /// The error written on the command's root element; empty when there is none.
        /// </summary>
        public string Error
        {
            get => m_Document.DocumentElement?.GetAttribute(ErrorAttribute) ?? string.Empty;
            set => m_Document.DocumentElement.SetAttribute(ErrorAttribute, value);
        }

        /// <summary>
        /// The attribute of the first element with that name; empty when either is missing.
        /// </summary>
        public string GetCommandAttribute(string element, string attribute)
        {
            var node = m_Document.GetElementsByTagName(element)[0] as XmlElement;
            return node?.GetAttribute(attribute) ?? string.Empty;
        }

        public XmlDocument GetCommandDocument()
        {
            return m_Document;
        }

        private static CommandTypes ParseType(string type)
        {
            return Enum.TryParse(type, false, out CommandTypes result) && Enum.IsDefined(typeof(CommandTypes), result)
                ? result
                : CommandTypes.Unknown;
        }
    }
}
