/*
 * Runs one match from the lobby through character choice to play and back. TryStartCharacterChoice
 * creates the field, players, roles and two character offers per player; the last
 * HandleCharacterChoice, or TryStartGame, builds the decks, deals hands and gives the turn to the
 * sheriff. Most Checked commands check the game phase, index bounds and often the turn phase, then
 * go to the field's special controller when the standard flow is not active, otherwise to the
 * standard controller. Notifications from players drive lethal-damage recovery, death clean-up,
 * kill rewards and the victory check, which returns the match to the lobby.
 */
using Bang.GameLogic.Characters;
using Bang.GameLogic.Cards;
using Bang.GameLogic.GameFlowControllers;
using Bang.GameLogic.Roles;
using System.Collections.Generic;

namespace Bang.GameLogic
{
    public class Game : INotifiable
    {
        /// <summary>
        /// TryStartCharacterChoice accepts 4 to 7 nicknames inclusive.
        /// </summary>
        public static int MinPlayers => 4;
        public static int MaxPlayers => 7;

        /// <summary>
        /// Player i is offered the characters at indices 2i and 2i+1 of the shuffled list, e.g. the
        /// third player gets 4 and 5.
        /// </summary>
        public static int CharactersToChooseFromCount => 2;

        public GameField Field { get; private set; }

        public string Id { get; private set; }

        public GamePhase GamePhase { get; private set; } = GamePhase.WaitingInLobby;

        public int AfkPlayersCount { get; set; }

        /// <summary>
        /// Handles commands whenever the field reports the standard flow as active; it is built
        /// with a reference back to this game.
        /// </summary>
        private IGameFlowController _standardController;
        /// <summary>
        /// Offers per nickname, filled in TryStartCharacterChoice and read during character choice.
        /// </summary>
        private Dictionary<string, List<Character>> _playersCharactersToChoose = new();
        /// <summary>
        /// Passed to every GameField this game creates, so the field draws its randomness from the
        /// same generator.
        /// </summary>
        private System.Random _rng;
        private CardFactory _cardFactory;

        private const int CARD_REWARD_FOR_KILLING_A_BANDIT = 3;

        public Game()
        {
            _rng = new System.Random();
            _standardController = new StandardGameFlowController(this);
            _cardFactory = new CardFactory();
        }

        /// <summary>
        /// The same seed goes to both the random generator and the card factory.
        /// </summary>
        public Game(int seed)
        {
            _rng = new System.Random(seed);
            _standardController = new StandardGameFlowController(this);
            _cardFactory = new CardFactory(seed);
        }

        /// <summary>
        /// Requires Field, which exists only after a successful TryStartCharacterChoice; EndGame
        /// keeps the victory phase, so this still returns true back in the lobby.
        /// </summary>
        public bool IsGameOver()
        {
            var phase = Field.TurnPhase;
            return phase == TurnPhase.OutlawsVictory || 
                   phase == TurnPhase.RenegadeVictory ||  
                   phase == TurnPhase.SheriffAndDeputiesVictory;
        }

        /// <summary>
        /// Only the game phase is reset; the field and its victory phase stay until the next match
        /// replaces the field.
        /// </summary>
        private void EndGame()
        {
            GamePhase = GamePhase.WaitingInLobby;
        }

        public bool TryStartCharacterChoice(List<string> nicknames, string id)
        {
            // Returns false without changing anything when not in the lobby or when the player
            // count is outside MinPlayers to MaxPlayers.
            if (GamePhase != GamePhase.WaitingInLobby || nicknames.Count < MinPlayers || MaxPlayers < nicknames.Count)
                return false;

            Id = id;
            GamePhase = GamePhase.CharacterChoice;

            Field = new GameField(_rng)
            {
                Players = new List<Player>(),
            };

            foreach (var nickname in nicknames)
                Field.Players.Add(new Player(this) { Nickname = nickname });

            // Roles are handed out in list order, one per player.
            var roles = _cardFactory.CreateShuffledRoles(Field.Players.Count);

            // Nicknames are keys, so a repeated nickname keeps only the last player's offers.
            _playersCharactersToChoose = new Dictionary<string, List<Character>>();

            // The loop below reads two entries per player, e.g. indices 0 through 13 for 7
            // players.
            var charactersToChooseFrom = _cardFactory.CreateShuffledBasicCharacter(Field);

            for (int i = 0; i < Field.Players.Count; i++)
            {
                Field.Players[i].Role = roles[i];
                _playersCharactersToChoose[Field.Players[i].Nickname] =
                            new List<Character>() {
                                charactersToChooseFrom[CharactersToChooseFromCount * i],
                                charactersToChooseFrom[CharactersToChooseFromCount * i + 1] };  
            }
            return true;
        }
        public bool TryStartGame()
        {
            // Fails once the game is Playing, which is already the case after the last
            // HandleCharacterChoice started it.
            if (GamePhase != GamePhase.CharacterChoice || !AllPlayersChoseCharacter())
                return false;
            StartGame();
            return true;
        }

        private void StartGame()
        {
            // InitializePlayers deals by drawing from the field, so the decks are created before
            // it runs.
            GamePhase = GamePhase.Playing;
            InitializeDiscardDeck();
            InitializeDrawingDeck();
            InitializePlayers();
            SetSheriffAsStartingPlayer();
            Field.TurnPhase = TurnPhase.Start;
        }
        public List<CharacterType> GetPlayersCharacterTypesToChoose(string nickname)
        {
            // An unknown nickname throws KeyNotFoundException from the dictionary indexer.
            var charactersToChoose = _playersCharactersToChoose[nickname];
            var types = new List<CharacterType>();
            for (int i = 0; i < charactersToChoose.Count; i++)
                types.Add(charactersToChoose[i].CharacterType);
            return types;
        }
        public void HandleCharacterChoice(string senderNickname, int chosenCharacterIndex)
        {
            // A wrong phase, unknown sender or out-of-range index is ignored without any result.
            if (GamePhase != GamePhase.CharacterChoice) return;

            if (!_playersCharactersToChoose.TryGetValue(senderNickname, out var charactersToChoose)) return;
            if (chosenCharacterIndex < 0 || charactersToChoose.Count <= chosenCharacterIndex) return;

            // FindIndex returns the first match, so with repeated nicknames the first such player
            // receives the choice.
            var playerIndex = Field.Players.FindIndex(p => p.Nickname == senderNickname);
            
            if (playerIndex == -1)
                return;

            var chosenCharacter = charactersToChoose[chosenCharacterIndex];
            var player = Field.Players[playerIndex];

            // A player may choose again while the phase is still CharacterChoice; the newer
            // character replaces the old one.
            chosenCharacter.SetOwner(player);
            player.Character = chosenCharacter;

            // The last player to choose starts the game directly, without TryStartGame.
            if (AllPlayersChoseCharacter())
            {
                StartGame();
            }
        }
        public RulesCheckResult DrawFromDrawingDeckChecked()
        {
            // The dispatching Checked methods follow this shape: reject outside Playing, validate
            // arguments, then prefer the special controller when the standard flow is not active.
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.DrawFromDrawingDeckChecked();
            return _standardController.DrawFromDrawingDeckChecked();
        }
        public RulesCheckResult PlayCardFromHandChecked(int cardIndex)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;

            // The index must lie within the current player's hand, e.g. 0 to 4 for five cards.
            if (cardIndex < 0 || Field.CurrentPlayer.CardsInHand.Count - 1 < cardIndex)
                return RulesCheckResult.IllegalArguments;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.PlayCardFromHandChecked(cardIndex);
            return _standardController.PlayCardFromHandChecked(cardIndex);
        }
        public RulesCheckResult UseCharacterAbilityChecked()
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;

            Player currentPlayer = Field.CurrentPlayer;
            TemporaryTurnState state = currentPlayer.TemporaryTurnState;

            // This bypasses the controllers; the short-circuit runs TryUseAbility only when the
            // turn state allows it, and a failed attempt reports the same result as a forbidden
            // one.
            if (state.CanUseCharacterAbility && currentPlayer.Character.TryUseAbility())
                return RulesCheckResult.Ok;
            else
                return RulesCheckResult.CannotUseCharacterAbility;
        }
        public RulesCheckResult EndTurnChecked()
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.EndTurnChecked();
            return _standardController.EndTurnChecked();
        }

        public RulesCheckResult DiscardFromHandChecked(int cardIndex)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            
            // The turn phase is checked before the index, so a bad index outside DiscardingCards
            // reports CannotDiscardFromHandNow.
            if (Field.TurnPhase != TurnPhase.DiscardingCards)
                return RulesCheckResult.CannotDiscardFromHandNow;
            if (cardIndex < 0 || Field.CurrentPlayer.CardsInHand.Count - 1 < cardIndex)
                return RulesCheckResult.IllegalArguments;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.DiscardFromHandChecked(cardIndex);
            return _standardController.DiscardFromHandChecked(cardIndex);
        }
        public RulesCheckResult UseCardInFrontChecked(int cardIndex)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            if (cardIndex < 0 || Field.CurrentPlayer.CardsInFront.Count - 1 < cardIndex)
                return RulesCheckResult.IllegalArguments;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.UseCardInFrontChecked(cardIndex);
            return _standardController.UseCardInFrontChecked(cardIndex);
        }
        public RulesCheckResult ChooseCardChecked(int cardIndex)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            // Bounds come before the phase check, so outside ChoosingCard an out-of-range index
            // reports IllegalArguments.
            if (cardIndex < 0 || Field.CardsToChoose.Count - 1 < cardIndex)
                return RulesCheckResult.IllegalArguments;
            if (Field.TurnPhase != TurnPhase.ChoosingCard)
                return RulesCheckResult.CannotChooseCardNow;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.ChooseCardChecked(cardIndex);
            return _standardController.ChooseCardChecked(cardIndex);
        }
        public RulesCheckResult ChooseTargetChecked(int position)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            // The position only has to index Players; whether that player may be targeted is left
            // to the controllers.
            if (position < 0 || Field.Players.Count - 1 < position)
                return RulesCheckResult.IllegalArguments;
            if (Field.TurnPhase != TurnPhase.ChoosingTarget)
                return RulesCheckResult.CannotChooseTargetNow;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.ChooseTargetChecked(position);
            return _standardController.ChooseTargetChecked(position);
        }
        public RulesCheckResult ChooseActionChecked(int actionIndex)
        {
            if (GamePhase != GamePhase.Playing)
                return RulesCheckResult.InvalidAction;
            if (actionIndex < 0 || Field.GameActionsToChoose.Count - 1 < actionIndex)
                return RulesCheckResult.IllegalArguments;
            if (Field.TurnPhase != TurnPhase.ChoosingAction)
                return RulesCheckResult.CannotChooseActionNow;
            if (!Field.StandardGameFlowActive())
                return Field.SpecialGameFlowController.ChooseActionChecked(actionIndex);
            return _standardController.ChooseActionChecked(actionIndex);
        }

        public void Notify(Notification notification, object notifiedBy, params object[] data)
        {
            // Lethal damage needs the player as sender and the damage cause in data[0]; it starts
            // recovery and is not broadcast to players.
            if (notification == Notification.PlayerTookLethalDamage && 
                notifiedBy is Player playerWhoTookLethalDamage && data.Length >= 1)
            {
                OnPlayerTookLethalDamage(playerWhoTookLethalDamage, data[0]);
                return;
            }

            // Every other notification reaches each player first, so on PlayerDied they see the
            // dead player still holding cards.
            for (int i = 0; i < Field.Players.Count; i++)
                Field.Players[i].Notify(notification, notifiedBy, data);

            // PlayerDied clean-up runs only when data[0] is the killed player and data[1] holds
            // the cause.
            if(notification == Notification.PlayerDied && data.Length >= 2 && data[0] is Player killedPlayer)
                OnPlayerKilled(killedPlayer, data[1]);
        }
        
        public bool AllPlayersChoseCharacter()
        {
            // A null Character or a NoCharacter both count as not yet chosen; Field must already
            // exist.
            for (int i = 0; i < Field.Players.Count; i++)
                if (Field.Players[i].Character == null || Field.Players[i].Character is NoCharacter)
                    return false;
            return true;
        }

        private void InitializeDrawingDeck()
        {
            Field.DrawingDeck = _cardFactory.CreateShuffledBasicDrawingDeck(Field);
        }
        private void InitializeDiscardDeck()
        {
            Field.DiscardDeck = new List<Card>();
        }
        private void SetSheriffAsStartingPlayer()
        {
            // FindIndex gives -1 if no player holds the Sheriff role.
            Field.CurrentPlayerPosition = Field.Players.FindIndex(p => p.Role == RoleType.Sheriff);
        }
        private void InitializePlayers()
        {
            for (int i = 0; i < Field.Players.Count; i++)
            {
                Player player = Field.Players[i];

                player.CardsInFront = new List<Card>();
                player.PositionInGameField = i;
                // The sheriff gets one extra life, and the starting hand equals starting health: a
                // 4-health character as sheriff gets 5 health and 5 cards.
                player.MaxHealth = player.Character.MaxHealth;

                if (player.Role == RoleType.Sheriff)
                    player.MaxHealth += 1;

                player.CurrentHealth = player.MaxHealth;
                player.CardsInHand = new List<Card>();
                for (int j = 0; j < player.CurrentHealth; j++)
                    player.CardsInHand.Add(Field.DrawCard());
            }
        }

        private void OnPlayerTookLethalDamage(Player playerWhoTookLethalDamage, object whatCausedDamage)
        {
            // A new recovery controller is created for each lethal hit and takes over from there.
            RecoverFromLethalDamageGameFlowController recoverController = 
                new RecoverFromLethalDamageGameFlowController();
            recoverController.StartControlling(this, playerWhoTookLethalDamage, whatCausedDamage);
        }

        private void OnPlayerKilled(Player killedPlayer, object whatCausedDeath)
        {
            // Each card is added to the discard deck before it is removed from the player.
            while (killedPlayer.CardsInHand.Count > 0)
            {
                Card card = killedPlayer.CardsInHand[0];
                Field.AddToDiscardDeck(card);
                killedPlayer.CardsInHand.RemoveAt(0);
            }

            while (killedPlayer.CardsInFront.Count > 0)
            {
                Card card = killedPlayer.CardsInFront[0];
                Field.AddToDiscardDeck(card);
                // Front cards leave through the event-raising removal, unlike hand cards.
                killedPlayer.RemoveCardInFrontAndTriggerEvent(0);
            }
            
            // Only a Player as cause can earn a reward; any other cause goes straight to the
            // victory check.
            Player attacker = whatCausedDeath as Player;
            if(attacker != null)
                HandleRewardForKilling(attacker, killedPlayer);

            CheckWinningConditions(killedPlayer);
        }

        private void CheckWinningConditions(Player killedPlayer)
        {
            if(killedPlayer.Role == RoleType.Sheriff)
            {
                OnSheriffDied();
                return;
            }
            OnNonSheriffDied();
        }

        private void OnSheriffDied()
        {
            // The renegade wins only when a renegade is the sole kind of living player left; e.g.
            // a dead sheriff with a renegade and a deputy alive gives OutlawsVictory.
            bool existsAliveRenegade = Field.Players
                .FindIndex(p => p.Role == RoleType.Renegade && p.CurrentHealth > 0) != -1;
            bool existsAliveOthers = Field.Players
                .FindIndex(p => p.Role != RoleType.Renegade && p.CurrentHealth > 0) != -1;
            if (existsAliveRenegade && !existsAliveOthers)
            {
                Field.TurnPhase = TurnPhase.RenegadeVictory;
            }
            else
            {
                Field.TurnPhase = TurnPhase.OutlawsVictory;
            }

            EndGame();
        }

        private void OnNonSheriffDied()
        {
            bool existsAliveOutlaw = Field.Players
                .FindIndex(p => p.Role == RoleType.Outlaw && p.CurrentHealth > 0) != -1;
            bool existsAliveRenegade = Field.Players
                .FindIndex(p => p.Role == RoleType.Renegade && p.CurrentHealth > 0) != -1;
            // Sheriff and deputies win once no outlaw and no renegade is alive; otherwise play
            // continues and the game phase is left as it is.
            if (!existsAliveOutlaw && !existsAliveRenegade)
            {
                Field.TurnPhase = TurnPhase.SheriffAndDeputiesVictory;
                EndGame();
            }
        }

        private void HandleRewardForKilling(Player killer, Player victim)
        {
            // Killing oneself earns neither reward nor penalty.
            if (killer == victim)
                return;

            // A sheriff who kills a deputy loses every card in hand and in front.
            if (victim.Role == RoleType.Deputy && killer.Role == RoleType.Sheriff)
            {
                OnViceKilledBySheriff(killer);
                return;
            }

            // Any other killer of an outlaw, whatever their own role, draws the reward cards.
            if (victim.Role == RoleType.Outlaw)
            {
                OnPlayerKilledBandit(killer);
            }
        }

        private void OnViceKilledBySheriff(Player sheriff)
        {
            // Same order as a dead player's clean-up: hand cards first, then front cards through
            // the event-raising removal.
            while (sheriff.CardsInHand.Count > 0)
            {
                Card card = sheriff.CardsInHand[0];
                Field.AddToDiscardDeck(card);
                sheriff.CardsInHand.RemoveAt(0);
            }

            while (sheriff.CardsInFront.Count > 0)
            {
                Card card = sheriff.CardsInFront[0];
                Field.AddToDiscardDeck(card);
                sheriff.RemoveCardInFrontAndTriggerEvent(0);
            }
        }
        private void OnPlayerKilledBandit(Player killer)
        {
            // Draws CARD_REWARD_FOR_KILLING_A_BANDIT cards, three, one at a time into the killer's
            // hand.
            for (int i = 0; i < CARD_REWARD_FOR_KILLING_A_BANDIT; i++)
            {
                Card card = Field.DrawCard();
                killer.CardsInHand.Add(card);
            }
        }
    }
}
