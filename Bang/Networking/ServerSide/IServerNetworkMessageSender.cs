/*
 * Sends one network message from the server to the client identified by its Guid.
 */
using Bang.Networking.NetworkMessages;
using System;

namespace Bang.Networking.ServerSide
{
    public interface IServerNetworkMessageSender
    {
        void SendToClient(Guid clientGuid, NetworkMessage message);
    }
}
