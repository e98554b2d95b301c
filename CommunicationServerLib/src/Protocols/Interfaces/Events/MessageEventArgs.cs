/*
 * Carries one finished message, a command or a file, to the handlers of MessageReceived.
 */
using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    public class MessageEventArgs : EventArgs
    {
        public readonly ITransferObject transferObject;

        public MessageEventArgs(ITransferObject transferObject)
        {
            this.transferObject = transferObject;
        }
    }
}
