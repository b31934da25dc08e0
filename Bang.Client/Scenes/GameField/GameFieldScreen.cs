/*
 * Builds the whole game-field view from one GameField snapshot. That covers the client's own hand,
 * cards in front, character and role, the opponents around the table, the last played card, and
 * whichever overlay the turn phase calls for. Start copies the static GameFieldToView into
 * CurrentGameField and draws everything once; other scripts reach that field through the static
 * Singleton. A rule-violation reason is held in a static field, turned into a label on the next
 * Start, and reset to Ok so it appears only once. Button clicks are passed to
 * ClientCommunicationManager without changing the view.
 */
using System.Collections.Generic;
using System.Linq;
using Bang.Client.Localization;
using Bang.Client.Misc;
using Bang.Client.SpriteManagers;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.Networking.ClientSide;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class GameFieldScreen : MonoBehaviour
    {
        /// <summary>
        /// The name of the string table whose keys are turn phase names, used by ViewTurnInfoText.
        /// </summary>
        [SerializeField] private TableReference gameFieldScreenLocalizationTableReference = "GameFieldLocalizationTable";

        [SerializeField] private GameObject cardInHandPrefab;
        [SerializeField] private GameObject playerCardInFrontPrefab;
        [SerializeField] private GameObject opponentInfoPrefab;

        [SerializeField] private GameObject leftOpponent;
        [SerializeField] private GameObject rightOpponent;
        [SerializeField] private GameObject topOpponents;

        [SerializeField] private GameObject playerHand;
        [SerializeField] private GameObject playerCardsInFront;

        [SerializeField] private PlayerRole playerRole;
        [SerializeField] private PlayerCharacter playerCharacter;

        [SerializeField] private CardViewer lastPlayedCardViewer;

        [SerializeField] private Button endTurnButton;

        [SerializeField] private ChooseCardOverlay chooseCardOverlay;

        [SerializeField] private TMP_Text turnInfoText;

        [SerializeField] private ChooseGameActionOverlay chooseGameActionOverlay;
        [SerializeField] private CardViewer cardInEffect;
        [SerializeField] private Image characterAbilityInEffect;
        [SerializeField] private DrawForEffectOverlay drawForEffectOverlay;

        [SerializeField] private GameOverOverlay gameOverOverlay;

        [SerializeField] private TMP_Text endTurnText;
        [SerializeField] private TMP_Text skipTurnText;

        [SerializeField] private GameObject actionAgainstRulesLabelPrefab;
        [SerializeField] private VerticalLayoutGroup actionAgainstRulesHolder;

        private bool _choosingOpponent;
        /// <summary>
        /// Kept static so the value outlives this instance until Start reads and clears it; Ok
        /// means there is no message to show.
        /// </summary>
        private static RulesCheckResult s_againstRulesReason;

        private StringTable _gameFieldScreenLocalizationTable;


        /// <summary>
        /// Set from outside before the scene starts. Start draws nothing when it is null.
        /// </summary>
        public static Bang.GameLogic.GameField GameFieldToView { get; set; }
        public static GameFieldScreen Singleton { get; private set; }
        /// <summary>
        /// Other components read this through Singleton. It stays null until Start has run with a
        /// non-null GameFieldToView.
        /// </summary>
        public Bang.GameLogic.GameField CurrentGameField { get; private set; }


        public void OnDrawCardButtonClick()
        {
            ClientCommunicationManager.Singleton.DrawFromDrawingDeck();
        }

        public void OnEndTurnButtonClick()
        {
            ClientCommunicationManager.Singleton.EndTurn();
        }

        /// <summary>
        /// Only stores the reason and asks ClientView to show the current field again. The label
        /// itself is created in Start, not here.
        /// </summary>
        public void ViewActionAgainstRulesMessage(RulesCheckResult reason)
        {
            s_againstRulesReason = reason;
            ClientView.ViewGameField(CurrentGameField);
        }


        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            // In case GameFieldScreen is already instantiated.
            {
                // Only this component is destroyed, not its GameObject, and the existing Singleton
                // stays registered.
                Destroy(this);
                return;
            }

            Singleton = this;

            InitializeLocalization();
        }

        private void InitializeLocalization()
        {
            _gameFieldScreenLocalizationTable =
                LocalizationSettings.StringDatabase.GetTable(gameFieldScreenLocalizationTableReference);
        }

        private void OnDestroy()
        {
            // Released if -scene- (Scene) is released. Only the registered instance clears it, so
            // a destroyed duplicate leaves the live reference in place.
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        private void Start()
        {
            if (GameFieldToView == null)
            {
                Debug.Log("GameFieldToView property isn't set. Aborting.");
                return;
            }

            if (s_againstRulesReason != RulesCheckResult.Ok)
            {
                var label = Instantiate(actionAgainstRulesLabelPrefab, actionAgainstRulesHolder.transform)
                    .GetComponent<ActionAgainstRulesLabel>();

                if (label != null)
                {
                    label.ViewMessage(s_againstRulesReason);
                }

                // The reason is reset so the same message is not shown again on a later Start.
                s_againstRulesReason = RulesCheckResult.Ok;
            }

            // CurrentGameField has to be assigned before drawing, because the opponent and player
            // views compare positions with its CurrentPlayerPosition and ViewTurnPhase reads its
            // CardsToChoose and GameActionsToChoose.
            CurrentGameField = GameFieldToView;
            ViewGameField(CurrentGameField);
        }

        private void ViewGameField(Bang.GameLogic.GameField gameField)
        {
            if (gameField.IsReceiverClientTurn())
            // Client can click button and end turn only in his turn
            {
                ViewEndTurnButton(gameField.TurnPhase);
            }
            else
            // If not client's turn, he don't need that button
            {
                endTurnButton.gameObject.SetActive(false);
            }

            // ReceiverClientPlayerPosition is used directly as an index into Players.
            Player clientsPlayer = gameField.Players[gameField.ReceiverClientPlayerPosition];
            ViewClientsPlayer(clientsPlayer);

            // Rotates the seats so they start just after the client. With five players and the
            // client at position 2, Skip(3) gives 3 and 4, Take(2) gives 0 and 1, so the order is
            // 3, 4, 0, 1 and the client is left out.
            List<Player> opponents = gameField.Players
                .Skip(gameField.ReceiverClientPlayerPosition + 1)
                .Concat(gameField.Players.Take(gameField.ReceiverClientPlayerPosition))
                .ToList(); // places opponents information in right order.

            ViewOpponents(opponents);

            ViewLastPlayedCard(gameField.LastPlayedCard);

            ViewTurnPhase(gameField.TurnPhase);

            ViewTurnInfoText(gameField.TurnPhase);

            ViewCardInEffect(gameField.CardInEffect);

            ViewCharacterAbilityInEffect(gameField.CharacterAbilityInEffect);
        }


        private void InstantiateCardInHand(Card card)
        {
            GameObject cardInHand = Instantiate(cardInHandPrefab, playerHand.transform);
            // Looks for the viewer in the prefab's children. If none is found, the instance stays
            // without a card picture.
            CardViewer cardViewer = cardInHand.GetComponentInChildren<CardViewer>();

            if (cardViewer != null)
            {
                cardViewer.ViewCard(card);
            }
        }

        private void InstantiateCardInFront(Card card)
        {
            GameObject cardInFront = Instantiate(playerCardInFrontPrefab, playerCardsInFront.transform);
            CardViewer cardViewer = cardInFront.GetComponentInChildren<CardViewer>();

            if (cardViewer != null)
            {
                cardViewer.ViewCard(card);
            }
        }

        /// <summary>
        /// Creates one hand prefab per card, in list order, under the hand container.
        /// </summary>
        private void ViewCardsInHand(List<Card> cards)
        {
            foreach (Card card in cards)
            {
                InstantiateCardInHand(card);
            }
        }

        private void ViewCardsInFrontOfPlayer(List<Card> cards)
        {
            foreach (Card card in cards)
            {
                InstantiateCardInFront(card);
            }
        }

        /// <summary>
        /// The first opponent in seat order goes to the left slot, the last goes to the right slot,
        /// and all others go to the top row. With one opponent only the left slot is filled. With
        /// two, left and right are used. With four, the order is left, two on top, then right.
        /// </summary>
        private void ViewOpponents(List<Player> opponents)
        {
            for (var i = 0; i < opponents.Count; i++)
            {
                if (i == 0)
                {
                    InstantiateOpponent(opponents[i], leftOpponent.transform);
                }
                else if (i == opponents.Count - 1)
                {
                    InstantiateOpponent(opponents[i], rightOpponent.transform);
                }
                else
                {
                    InstantiateOpponent(opponents[i], topOpponents.transform);
                }
            }
        }

        private void InstantiateOpponent(Player opponent, Transform parent)
        {
            GameObject opponentInfo = Instantiate(opponentInfoPrefab, parent);
            OpponentInfoPrefabManager opponentInfoPrefabManager = opponentInfo.GetComponent<OpponentInfoPrefabManager>();

            if (opponentInfoPrefabManager != null)
            {
                // An opponent is marked as in turn when its seat position equals the field's
                // current player position.
                bool isInTurn = opponent.PositionInGameField == CurrentGameField.CurrentPlayerPosition;
                opponentInfoPrefabManager.Initialize(opponent, isInTurn);
            }
        }

        private void ViewClientsPlayer(Player player)
        {
            ViewCardsInHand(player.CardsInHand);
            ViewCardsInFrontOfPlayer(player.CardsInFront);

            // The same position test marks the client's own character as in turn.
            bool isInTurn = player.PositionInGameField == CurrentGameField.CurrentPlayerPosition;
            playerCharacter.Initialize(player, isInTurn);
            playerRole.Initialize(player);
        }

        private void ViewLastPlayedCard(Card card)
        {
            lastPlayedCardViewer.ViewCard(card);
        }

        private void ViewTurnPhase(TurnPhase turnPhase)
        {
            // Only the phases listed here activate an overlay; any other phase leaves the overlays
            // as they are.
            switch (turnPhase)
            {
                case TurnPhase.ChoosingCard:
                    // The overlay is activated before StartCardChoice, which may deactivate it
                    // again when the list is empty.
                    chooseCardOverlay.gameObject.SetActive(true);
                    chooseCardOverlay.StartCardChoice(CurrentGameField.CardsToChoose);
                    break;

                case TurnPhase.ChoosingAction:
                    chooseGameActionOverlay.gameObject.SetActive(true);
                    chooseGameActionOverlay.StartGameActionChoice(CurrentGameField.GameActionsToChoose);
                    break;

                // Both draw-for-effect phases share one overlay, which receives the whole field
                // rather than a single list.
                case TurnPhase.DrawingForEffect:
                case TurnPhase.ShowingCardDrawnForEffect:
                    drawForEffectOverlay.gameObject.SetActive(true);
                    drawForEffectOverlay.StartDrawForEffect(CurrentGameField);
                    break;

                case TurnPhase.SheriffAndDeputiesVictory:
                case TurnPhase.OutlawsVictory:
                case TurnPhase.RenegadeVictory:
                    gameOverOverlay.gameObject.SetActive(true);
                    gameOverOverlay.StartGameOver(turnPhase);
                    break;
            }
        }

        private void ViewTurnInfoText(TurnPhase turnPhase)
        {
            // The phase name is the key, so TurnPhase.ChoosingCard looks up "ChoosingCard". A
            // phase with no entry hides the text's whole parent panel.
            StringTableEntry localizedString = _gameFieldScreenLocalizationTable.GetEntry(turnPhase.ToString());

            if (localizedString != null) // if there is localized string for text, show text
            {
                turnInfoText.transform.parent.gameObject.SetActive(true);
                turnInfoText.text = localizedString.GetLocalizedString();
            }
            else // if not, hide the text
            {
                turnInfoText.transform.parent.gameObject.SetActive(false);
            }
        }

        private void ViewCardInEffect([CanBeNull] Card card)
        {
            // NoneCard is handled like null, so no placeholder card is shown.
            if (card == null || card is NoneCard)
            {
                cardInEffect.gameObject.SetActive(false);
            }
            else
            {
                cardInEffect.gameObject.SetActive(true);
                cardInEffect.ViewCard(card);
            }
        }

        private void ViewCharacterAbilityInEffect([CanBeNull] Bang.GameLogic.Characters.Character character)
        {
            if (character == null)
            {
                characterAbilityInEffect.gameObject.SetActive(false);
            }
            else
            {
                characterAbilityInEffect.gameObject.SetActive(true);
                // The ability image is the character's sprite from CharacterSpriteManager.
                Sprite sprite = CharacterSpriteManager.Singleton.GetSprite(character);
                characterAbilityInEffect.sprite = sprite;
            }
        }

        private void ViewEndTurnButton(TurnPhase turnPhase)
        {
            endTurnButton.gameObject.SetActive(true);

            // The end-turn label is shown while playing or discarding cards. Every other phase
            // shows the skip-turn label on the same button.
            if (turnPhase == TurnPhase.PlayingCardsFromHand || turnPhase == TurnPhase.DiscardingCards)
            {
                endTurnText.gameObject.SetActive(true);
                skipTurnText.gameObject.SetActive(false);
            }
            else
            {
                endTurnText.gameObject.SetActive(false);
                skipTurnText.gameObject.SetActive(true);
            }


            // In these phases the button stays visible but cannot be clicked.
            if (turnPhase == TurnPhase.Start ||
                turnPhase == TurnPhase.ChoosingCard ||
                turnPhase == TurnPhase.DrawingForEffect ||
                turnPhase == TurnPhase.ShowingCardDrawnForEffect ||
                turnPhase == TurnPhase.ChoosingAction ||
                turnPhase == TurnPhase.ChoosingTarget ||
                turnPhase == TurnPhase.ReactingToCard)
            {
                endTurnButton.interactable = false;
            }
        }
    }
}
