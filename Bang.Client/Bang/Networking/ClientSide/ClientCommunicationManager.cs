/*
 * Keeps the client's one TCP connection and routes traffic over it. Connect parses the server's
 * port and releases any earlier client. It then, on a thread-pool task, builds a BangTcpClient,
 * connects it and wraps it in a GameActionSender. Each frame, Update takes one message from the
 * client, if there is one, and hands it to the processor picked in Awake: an AI processor when the
 * command line marks this instance as a bot, otherwise the UI processor. The ICommandExecutor
 * methods and SendToServer go through fields that stay null until Connect's task has set them.
 */
using System.Threading.Tasks;
using Bang.Ai;
using Bang.Common.Utils;
using Bang.Client.Scenes.ServerList;
using Bang.Commands;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using UnityEngine;

namespace Bang.Networking.ClientSide
{
    internal class ClientCommunicationManager : MonoBehaviour, IClientNetworkMessageSender, ICommandExecutor
    {
        public bool Connected => _tcpClient != null && _tcpClient.Connected;

        private IClientMessageProcessor _messageProcessor;
        private BangTcpClient? _tcpClient;
        private ICommandExecutor? _commandExecutor;

        public static ClientCommunicationManager? Singleton { get; private set; }

        public void Connect(ServerRecord server)
        {
            // A port that is not a whole number ends the call before Shutdown, so an existing
            // connection is left as it was; for example "80a" fails here.
            if (!int.TryParse(server.Port, out var port))
            {
                return;
            }

            // The IP is copied into a local, so the task below uses the address read at call time.
            var ip = server.Ip;
            // The client of an earlier connection is released before it is replaced.
            Shutdown();
            // Building and connecting run off the main thread, so this method returns before the
            // connection exists; _tcpClient and _commandExecutor are assigned from the pool thread
            // when it finishes.
            Task.Run(() =>
            {
                _tcpClient = new BangTcpClient(ip, port);
                // The client is connected before the GameActionSender is given it, so commands are
                // only forwarded once a connection attempt has been made.
                _tcpClient.Connect();
                _commandExecutor = new GameActionSender(_tcpClient);
            });
        }

        public void SendToServer(NetworkMessage message)
        {
            // Needs a client created by Connect; the null-forgiving operator turns its absence
            // into a NullReferenceException.
            _tcpClient!.SendAsync(message);
        }

        private void Awake()
        {
            // A second manager in a loaded scene removes only its own component and keeps the
            // first instance in charge.
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            if (Singleton == null)
            {
                Singleton = this;
                // A bot client answers with its own moves; the renegade bot class is abstract, so
                // the random bot plays that role.
                _messageProcessor = ConfigCommandLineArguments.Singleton.IsBot
                    ? new AiClientMessageProcessor(new RoleBasedBangAi(new IfElseSheriffAi(), new IfElseViceAi(), new IfElseOutlawAi(), new RandomBangAi()), this)
                    : new ClientMessageProcessor();
                // Keeps this component alive across scene loads, so the connection survives the
                // scene switches that ClientView performs.
                DontDestroyOnLoad(this);
            }
        }

        private void Update()
        {
            ProcessIncomingMessages();
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }

            // Releases the connection whenever the component goes away, including a duplicate
            // destroyed in Awake.
            Shutdown();
        }

        /// <summary>
        /// Does nothing while there is no client: before Connect has built one, or after it
        /// returned for a port that is not a number.
        /// </summary>
        public void Disconnect()
        {
            if (_tcpClient != null && _tcpClient.Connected)
            {
                _tcpClient.Disconnect();
            }
        }

        /// <summary>
        /// Disconnects only a live client, then disposes it in every case; the field keeps
        /// referring to the disposed client until Connect's task replaces it.
        /// </summary>
        private void Shutdown()
        {
            if (_tcpClient != null)
            {
                if (_tcpClient.Connected)
                {
                    _tcpClient.Disconnect();
                }

                _tcpClient.Dispose();
            }
        }

        private void ProcessIncomingMessages()
        {
            // Does nothing when there is no client yet or no message is waiting.
            _tcpClient?.GetUnprocessedMessageOrNull()?.GetProcessedBy(_messageProcessor);
        }

        /// <summary>
        /// This and the following command methods pass straight to the GameActionSender, so calling
        /// them before Connect's task finishes throws.
        /// </summary>
        public void ChooseAction(int actionIndex)
        {
            _commandExecutor!.ChooseAction(actionIndex);
        }

        public void ChooseCard(int cardIndex)
        {
            _commandExecutor!.ChooseCard(cardIndex);
        }

        public void ChooseTarget(int targetIndex)
        {
            _commandExecutor!.ChooseTarget(targetIndex);
        }

        public void DiscardFromHand(int cardIndex)
        {
            _commandExecutor!.DiscardFromHand(cardIndex);
        }

        public void DrawFromDrawingDeck()
        {
            _commandExecutor!.DrawFromDrawingDeck();
        }

        public void EndTurn()
        {
            _commandExecutor!.EndTurn();
        }

        public void PlayCardFromHand(int cardIndex)
        {
            _commandExecutor!.PlayCardFromHand(cardIndex);
        }

        public void UseCardInFront(int cardIndex)
        {
            _commandExecutor!.UseCardInFront(cardIndex);
        }

        public void UseCharacterAbility()
        {
            _commandExecutor!.UseCharacterAbility();
        }

        public void ConfirmGameOver()
        {
            _commandExecutor!.ConfirmGameOver();
        }
    }
}
