/*
 * Checks how CommandParser reads a command document: the command type comes from the root's type
 * attribute, the response type from the response child, attributes are looked up by element name
 * and attribute name, and an Error attribute is written back onto the root. Each test builds its
 * parser from literal XML through Parse and reads only through the parser.
 */
using System.Xml;
using CommunicationServer.Protocols;
using Xunit;

namespace CommunicationServerLib.Tests
{
    public class CommandParserTests
    {
        private static CommandParser Parse(string text)
        {
            var xml = new XmlDocument();
            xml.LoadXml(text);
            // The document is passed by ref, and the tests read it back only through
            // GetCommandDocument.
            return new CommandParser(ref xml);
        }

        [Fact]
        public void TypesAreReadFromCommandAndResponseElements()
        {
            var parser = Parse("<command type='Response'><response type='FileBackup' Folder='f' /></command>");
            Assert.Equal(CommandTypes.Response, parser.CommandType);
            Assert.Equal(CommandTypes.FileBackup, parser.ResponseType);
            Assert.Equal("f", parser.GetCommandAttribute("response", "Folder"));
        }

        /// <summary>
        /// The second and third cases expect type names to match case-sensitively, and expect a
        /// bare number such as 99 to give Unknown rather than count as a type.
        /// </summary>
        [Theory]
        [InlineData("<command />")]
        [InlineData("<command type='response' />")]
        [InlineData("<command type='Nonsense'><response type='99' /></command>")]
        public void MissingOrUnknownTypesAreUnknown(string text)
        {
            var parser = Parse(text);
            Assert.Equal(CommandTypes.Unknown, parser.CommandType);
            Assert.Equal(CommandTypes.Unknown, parser.ResponseType);
        }

        [Fact]
        public void MissingElementOrAttributeReadsEmpty()
        {
            // A missing attribute and a missing element both read as an empty string, never null.
            var parser = Parse("<command type='Response'><response /></command>");
            Assert.Equal("", parser.GetCommandAttribute("response", "Name"));
            Assert.Equal("", parser.GetCommandAttribute("other", "Name"));
        }

        [Fact]
        public void ErrorIsWrittenIntoTheDocument()
        {
            var parser = Parse("<command type='Response' />");
            Assert.Equal("", parser.Error);
            parser.Error = "File not found";
            Assert.Equal("File not found", parser.Error);
            // The expected text puts Error after the existing type attribute on the root element,
            // so it is added to the document the parser holds.
            Assert.Equal("<command type=\"Response\" Error=\"File not found\" />", parser.GetCommandDocument().OuterXml);
        }
    }
}
