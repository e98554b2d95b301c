namespace CommunicationServer.Protocols
{
    /// <summary>
    /// The type attribute of a command, and of its response element. Unknown stands for a missing
    /// or unrecognized type.
    /// </summary>
    public enum CommandTypes
    {
        Unknown,
        Response,
        TerminalInfo,
        FileBackup
    }

    /// <summary>
    /// Element names of a command document:
    /// &lt;command type="Response"&gt;&lt;response type="FileBackup" Folder="..." Name="..."/&gt;&lt;/command&gt;
    /// </summary>
    public enum CommandEnum
    {
        command,
        response
    }
}
