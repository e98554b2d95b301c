/*
 * Events and a send call shared by both ends. MessageReceiving gets a message's name before its
 * body is read, and MessageReceived gets the finished message.
 */
using System;
using CommunicationServer.Protocols.Interfaces.Events;

namespace CommunicationServer.Protocols.Interfaces
{
    public interface ITransferServerService
    {
        event EventHandler<ObjectEventArgs> MessageReceiving;
        event EventHandler<MessageEventArgs> MessageReceived;
        event EventHandler<ErrorEventArgs> Error;
        event EventHandler Connected;
        event EventHandler Disconnected;

        void SendMessage(ITransferObject transferObject);
    }
}
