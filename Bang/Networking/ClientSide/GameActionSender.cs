/*
 * Sends each player command as its matching network message over the BangTcpClient passed in.
 * Every command comes in a blocking form, which sends and ignores the outcome, and an Async form,
 * which passes back the bool from BangTcpClient.SendAsync. The indices are put into the messages
 * exactly as given, with no checking here, so their meaning and validity are up to whoever
 * receives them.
 */
using Bang.Commands;
using Bang.Networking.NetworkMessages;
using System.Threading.Tasks;

namespace Bang.Networking.ClientSide
{
    public class GameActionSender : ICommandExecutor
    {
        /// <summary>
        /// Passed in by the caller and never created, connected or disposed here, so its owner has
        /// to keep it connected for anything to go out.
        /// </summary>
        BangTcpClient _tcpClient;

        public GameActionSender(BangTcpClient tcpClient)
        {
            _tcpClient = tcpClient;
        }

        public void ChooseAction(int actionIndex)
        {
            // BangTcpClient.Send returns nothing, so with the blocking forms a failed send isn't
            // reported back to the caller.
            _tcpClient.Send(new ChooseActionNetworkMessage() { ActionIndex = actionIndex });
        }

        public void ChooseCard(int cardIndex)
        {
            _tcpClient.Send(new ChooseCardNetworkMessage() { CardIndex = cardIndex });
        }

        public void ChooseTarget(int targetIndex)
        {
            // The index travels in the message's TargetPosition field, not in a field named index.
            _tcpClient.Send(new ChooseTargetNetworkMessage() { TargetPosition = targetIndex });
        }

        public void DiscardFromHand(int cardIndex)
        {
            _tcpClient.Send(new DiscardCardFromHandNetworkMessage() { CardIndex = cardIndex });
        }

        /// <summary>
        /// Carries no data; the message type alone says what the player wants to do.
        /// </summary>
        public void DrawFromDrawingDeck()
        {
            _tcpClient.Send(new DrawFromDrawingDeckNetworkMessage());
        }

        public void EndTurn()
        {
            _tcpClient.Send(new EndTurnNetworkMessage());
        }

        public void PlayCardFromHand(int cardIndex)
        {
            _tcpClient.Send(new PlayCardFromHandNetworkMessage() { CardIndex = cardIndex });
        }

        public void UseCardInFront(int cardIndex)
        {
            _tcpClient.Send(new UseCardInFrontNetworkMessage() { CardIndex = cardIndex });
        }

        public void UseCharacterAbility()
        {
            _tcpClient.Send(new UseCharacterAbilityNetworkMessage());
        }

        public void ConfirmGameOver()
        {
            // Confirming game over goes out as a request to go back to the lobby.
            _tcpClient.Send(new GoBackToLobbyAfterGameOverNetworkMessage());
        }

        /// <summary>
        /// Same message as ChooseAction, but the caller gets the library's send result, so it can
        /// tell whether the message was handed off.
        /// </summary>
        public async Task<bool> ChooseActionAsync(int actionIndex)
        {
            return await _tcpClient.SendAsync(new ChooseActionNetworkMessage() { ActionIndex = actionIndex });
        }

        public async Task<bool> ChooseCardAsync(int cardIndex)
        {
            return await _tcpClient.SendAsync(new ChooseCardNetworkMessage() { CardIndex = cardIndex });
        }

        public async Task<bool> ChooseTargetAsync(int targetIndex)
        {
            // As in the blocking form, the target index goes into TargetPosition.
            return await _tcpClient.SendAsync(new ChooseTargetNetworkMessage() { TargetPosition = targetIndex });
        }

        public async Task<bool> DiscardFromHandAsync(int cardIndex)
        {
            return await _tcpClient.SendAsync(new DiscardCardFromHandNetworkMessage() { CardIndex = cardIndex });
        }

        public async Task<bool> DrawFromDrawingDeckAsync()
        {
            return await _tcpClient.SendAsync(new DrawFromDrawingDeckNetworkMessage());
        }

        public async Task<bool> EndTurnAsync()
        {
            return await _tcpClient.SendAsync(new EndTurnNetworkMessage());
        }

        public async Task<bool> PlayCardFromHandAsync(int cardIndex)
        {
            return await _tcpClient.SendAsync(new PlayCardFromHandNetworkMessage() { CardIndex = cardIndex });
        }

        public async Task<bool> UseCardInFrontAsync(int cardIndex)
        {
            return await _tcpClient.SendAsync(new UseCardInFrontNetworkMessage() { CardIndex = cardIndex });
        }

        public async Task<bool> UseCharacterAbilityAsync()
        {
            return await _tcpClient.SendAsync(new UseCharacterAbilityNetworkMessage());
        }

        public async Task<bool> ConfirmGameOverAsync()
        {
            // Sends the same go-back-to-lobby message as ConfirmGameOver.
            return await _tcpClient.SendAsync(new GoBackToLobbyAfterGameOverNetworkMessage());
        }
    }
}
