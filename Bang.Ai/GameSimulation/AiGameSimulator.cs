/*
 * Runs a game of Bang played only by AI players. StartGame builds a seeded Game, gives each AI a
 * nickname from its list position, starts the character choice and has every AI pick a character.
 * Iterate must come after StartGame: it snapshots the field, shows it to all AIs, and asks the AI
 * at the current player position for a command. That command is executed against this simulator.
 * Each executor method logs a line to the optional writer, calls the matching checked Game method,
 * and throws if the rules reject the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bang.Commands;
using Bang.Common.Utils;
using Bang.GameLogic;
using Bang.GameLogic.Roles;
using Bang.Networking.Common;
using JetBrains.Annotations;

namespace Bang.Ai.GameSimulation
{
    public class AiGameSimulator : ICommandExecutor
    {
        /// <summary>
        /// List index i is player seat i, and matches the nickname at index i in _aisNicknames.
        /// </summary>
        private List<BangAi> _ais;
        private List<string> _aisNicknames;
        /// <summary>
        /// Set in Iterate before the command executes, so a rejected action is reported to the AI
        /// that chose it.
        /// </summary>
        private BangAi _aiPerformingCurrentCommand;

        /// <summary>
        /// Null when built with the single-argument constructor; every write uses ?. so logging
        /// stays optional.
        /// </summary>
        [CanBeNull]
        private StreamWriter _output;

        public Game Game { get; private set; }

        public AiGameSimulator([CanBeNull] StreamWriter output, List<BangAi> ais)
        {
            _ais = ais;
            _output = output;
        }

        public AiGameSimulator(List<BangAi> ais)
        {
            _ais = ais;
        }

        public void StartGame(int seed)
        {
            this.Game = new Game(seed);

            // Nicknames hold the 1-based position, so they stay distinct even if two AIs share a
            // type, e.g. "AI #1: X" and "AI #2: X".
            this._aisNicknames = new List<string>();
            for (int i = 0; i < this._ais.Count; i++)
            {
                this._aisNicknames.Add($"AI #{i + 1}: {this._ais[i].GetType().Name}");
            }

            bool checkResult = this.Game.TryStartCharacterChoice(
                this._aisNicknames,
                RandomStringGenerator.Generate(Limits.LobbyIdLength));
            // A false result means the game refused to start character choice with these players.
            if (!checkResult)
            {
                throw new ApplicationException("A character choice phase should have successfully started, but it didn't");
            }

            this.MakeAllAisChooseCharacter();

            // Once every AI has chosen, the game is expected to be in the Playing phase; any other
            // phase aborts the start.
            if (this.Game.GamePhase != GamePhase.Playing)
            {
                throw new ApplicationException("A game should have successfully started, but it didn't");
            }
        }

        public void Iterate(out Command command)
        {
            // All AIs receive this same snapshot object, and the acting AI is asked to react to it
            // too.
            var gameFieldClone = this.Game.Field.CreateSnapshot();

            for (int i = 0; i < this._ais.Count; i++)
            {
                this._ais[i].ReceiveCurrentGameField(gameFieldClone);
            }

            // CurrentPlayerPosition is used directly as an index into _ais, which relies on seat
            // order matching list order.
            var aiPerformingCurrentCommand = this._ais[gameFieldClone.CurrentPlayerPosition];
            command = aiPerformingCurrentCommand.GetReactionToGameField(gameFieldClone);
            this._aiPerformingCurrentCommand = aiPerformingCurrentCommand;
            // The command receives this simulator as its executor.
            command.Execute(this);
        }

        public void ChooseAction(int actionIndex)
        {
            // Lines are comma-separated: nickname, action name, argument. They are written before
            // the check, so rejected actions are logged too.
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},ChooseAction,{actionIndex}");
            var checkResult = this.Game.ChooseActionChecked(actionIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void ChooseCard(int cardIndex)
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},ChooseCard,{cardIndex}");
            var checkResult = this.Game.ChooseCardChecked(cardIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void ChooseTarget(int targetIndex)
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},ChooseTarget,{targetIndex}");
            var checkResult = this.Game.ChooseTargetChecked(targetIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void DiscardFromHand(int cardIndex)
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},DiscardFromHand,{cardIndex}");
            var checkResult = this.Game.DiscardFromHandChecked(cardIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void DrawFromDrawingDeck()
        {
            // This line records the current turn phase, because the draw has no index argument.
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},DrawFromDrawingDeck,TurnPhase=" + this.Game.Field.TurnPhase.ToString());
            var checkResult = this.Game.DrawFromDrawingDeckChecked();
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void EndTurn()
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},EndTurn");
            var checkResult = this.Game.EndTurnChecked();
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void PlayCardFromHand(int cardIndex)
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},PlayCardFromHand,{cardIndex}");
            var checkResult = this.Game.PlayCardFromHandChecked(cardIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void UseCardInFront(int cardIndex)
        {
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},UseCardInFront,{cardIndex}");
            var checkResult = this.Game.UseCardInFrontChecked(cardIndex);
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        public void UseCharacterAbility()
        {
            // This line records the character type, because the ability call has no index
            // argument.
            this._output?.WriteLine($"{this.Game.Field.CurrentPlayer.Nickname},UseCharacterAbility,{this.Game.Field.CurrentPlayer.Character.CharacterType.ToString()}");
            var checkResult = this.Game.UseCharacterAbilityChecked();
            this.NotifyIfRulesCheckNotOk(checkResult, this._aiPerformingCurrentCommand);
        }

        /// <summary>
        /// Nothing happens here, so confirming game over has no effect in a simulation.
        /// </summary>
        public void ConfirmGameOver()
        {

        }

        /// <summary>
        /// For any result other than Ok, the method logs the violation, tells the AI which check
        /// failed, then throws. The exception leaves through command.Execute and out of Iterate.
        /// </summary>
        private void NotifyIfRulesCheckNotOk(RulesCheckResult check, BangAi ai)
        {
            if (check != RulesCheckResult.Ok)
            {
                this._output?.WriteLine("Action against rules");
                ai.OnLastReactionAgainstRules(check);
                throw new Exception();
            }
        }

        /// <summary>
        /// Builds a lobby with one entry per AI, using the same nickname format as StartGame. The
        /// first AI is the host and is not marked ready; every other AI is ready.
        /// </summary>
        private Lobby CreateFakeLobbyOfAis(List<BangAi> ais)
        {
            var lobby = new Lobby
                        {
                            Name = "Fake lobby",
                            Id = RandomStringGenerator.Generate(Limits.LobbyIdLength),
                            Capacity = ais.Count
                        };

            for (int i = 0; i < this._ais.Count; i++)
            {
                lobby.AddPlayer(
                    new PlayerInLobbyInfo
                    {
                        Nickname = $"AI #{i + 1}: {this._ais[i].GetType().Name}",
                        IsReady = i != 0,
                        IsHost = i == 0
                    });
            }

            return lobby;
        }

        /// <summary>
        /// AIs choose in seat order. Each one is given the role of the player at the same index and
        /// the choices offered for its nickname. The index it returns goes straight to
        /// HandleCharacterChoice.
        /// </summary>
        private void MakeAllAisChooseCharacter()
        {
            for (int i = 0; i < this._ais.Count; i++)
            {
                var ai = this._ais[i];

                string nickname = this._aisNicknames[i];
                RoleType role = this.Game.Field.Players[i].Role;
                var characters = this.Game.GetPlayersCharacterTypesToChoose(nickname);
                int indexToChoose = ai.ChooseCharacter(characters, role);
                this.Game.HandleCharacterChoice(nickname, indexToChoose);
            }
        }
    }
}
