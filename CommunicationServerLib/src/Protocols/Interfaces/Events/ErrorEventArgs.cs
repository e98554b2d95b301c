/*
 * Carries the exception that a MessageReceiverBase reports through its Error event.
 */
using System;

namespace CommunicationServer.Protocols.Interfaces.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public readonly Exception exception;

        public ErrorEventArgs(Exception exception)
        {
            this.exception = exception;
        }
    }
}
