/*
 * Turns a received binary message into the right NetworkMessage subclass, picked by the message
 * type read from the stream. When the lazily created singleton is first built, it scans its own
 * assembly with reflection and registers one client and one server parsing delegate for each
 * concrete NetworkMessage type. The client path only deserializes, while the server path also
 * stamps the sender's Guid on the message. A type with no registered delegate comes back as
 * InvalidNetworkMessage rather than null.
 */
using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Bang.Networking.NetworkMessages
{
    public class NetworkMessageParser
    {
        private static NetworkMessageParser _instance = null;
        private static object s_lock = new object();
        private delegate NetworkMessage ClientParsingMethod(BinaryReader reader);
        private delegate NetworkMessage ServerParsingMethod(BinaryReader reader, Guid guid);

        public static NetworkMessageParser Singleton
        {
            get
            {
                // The first check skips the lock once the instance exists; the second check inside
                // the lock stops two threads that both got past the first from each building one.
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    lock (s_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NetworkMessageParser();
                        }
                    }

                    return _instance;
                }
            }
        }

        private Dictionary<NetworkMessageType, ClientParsingMethod> _clientParserMethods = new Dictionary<NetworkMessageType, ClientParsingMethod>();
        private Dictionary<NetworkMessageType, ServerParsingMethod> _serverParserMethods = new Dictionary<NetworkMessageType, ServerParsingMethod>();

        private NetworkMessageParser()
        {
            InitializeParserMethods();
        }

        public NetworkMessage Parse(BinaryReader reader)
        {
            NetworkMessageType messageType = NetworkMessage.DeserializeNetworkMessageType(reader);

            if (_clientParserMethods.TryGetValue(messageType, out ClientParsingMethod parsingMethod))
            {
                return parsingMethod.Invoke(reader);
            }

            return new InvalidNetworkMessage();
        }

        /// <summary>
        /// The server side uses this overload so the parsed message knows which client sent it.
        /// </summary>
        public NetworkMessage Parse(BinaryReader reader, Guid clientGuid)
        {
            NetworkMessageType messageType = NetworkMessage.DeserializeNetworkMessageType(reader);

            if (_serverParserMethods.TryGetValue(messageType, out ServerParsingMethod parsingMethod))
            {
                return parsingMethod.Invoke(reader, clientGuid);
            }

            return new InvalidNetworkMessage();
        }

        private void InitializeParserMethods()
        {
            Type abstractType = typeof(NetworkMessage);

            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes().Where(type => abstractType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface))
            {
                // Messages are created with Activator.CreateInstance, so each one needs a
                // parameterless constructor; a missing one throws here, which makes the first
                // Singleton access fail.
                if (type.GetConstructor(Type.EmptyTypes) == null)
                {
                    throw new NotImplementedException($"Type {type.Name} inheriting from NetworkMessage doesn't have an empty constructor");
                }

                // A throwaway instance is made only to learn its MessageType; if two types report
                // the same one, whichever is scanned later replaces the earlier.
                NetworkMessageType messageType = ((NetworkMessage)Activator.CreateInstance(type)).MessageType;

                // The lambda captures this iteration's type and builds a fresh instance on every
                // call, so parsed messages are never shared between calls.
                _clientParserMethods[messageType] = (BinaryReader reader) =>
                {
                    NetworkMessage message = (NetworkMessage)Activator.CreateInstance(type);
                    message.Deserialize(reader);
                    return message;
                };

                _serverParserMethods[messageType] = (BinaryReader reader, Guid guid) =>
                {
                    NetworkMessage message = (NetworkMessage)Activator.CreateInstance(type);
                    message.Deserialize(reader);
                    message.SenderGuid = guid;
                    return message;
                };
            }
        }
    }
}
