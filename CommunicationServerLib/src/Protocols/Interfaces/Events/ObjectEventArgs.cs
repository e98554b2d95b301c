using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    /// <summary>
    /// Raised as a message starts: obj is its name (the file name, or the command's root element).
    /// </summary>
    public class ObjectEventArgs : EventArgs
    {
        public readonly object obj;

        public ObjectEventArgs(object obj)
        {
            this.obj = obj;
        }
    }
}
