/*
 * Shared base for characters whose ability is to pick one of several game actions. Using the
 * ability saves the turn context, takes control and shows the subclass's action list in the
 * ChoosingAction phase. Choosing an index restores the context, gives up control and then runs the
 * action. Ending the turn while choosing picks action 0.
 */
using System.Collections.Generic;
using System.IO;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters
{
    public abstract class ChooseActionAbilityCharacter : Character, IGameFlowController
    {
        public abstract GameFlowControllerType ControllerType { get; }

        protected abstract List<GameAction> Actions { get; }

        protected ChooseActionAbilityCharacter() {}

        protected ChooseActionAbilityCharacter(GameField gameField) : base(gameField) {}

        /// <summary>
        /// Nothing is written for a snapshot, so a restored controller gets only the game field and
        /// no owner.
        /// </summary>
        void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) { }

        void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField)
        {
            GameField = gameField;
        }

        protected sealed override void UseAbility()
        {
            SaveOriginalTurnContext();
            GameField.PutInControl(this);

            // The list is read again here from Actions, so a subclass that builds a new list on
            // each read shows one set of objects and runs another; choices are matched by index
            // only.
            GameField.GameActionsToChoose = Actions;
            GameField.TurnPhase = TurnPhase.ChoosingAction;
            GameField.CharacterAbilityInEffect = this;
        }
        
        RulesCheckResult IGameFlowController.ChooseActionChecked(int actionIndex)
        {
            if (actionIndex < 0 || actionIndex >= Actions.Count)
                return RulesCheckResult.InvalidAction;

            // Control is handed back before the action runs, so the action works against the
            // original turn context rather than the ChoosingAction phase.
            RestoreOriginalTurnContext();
            GameField.RemoveFromControl(this);

            Actions[actionIndex].Execute();
            return RulesCheckResult.Ok;
        }

        /// <summary>
        /// Ending the turn without a choice runs the first action.
        /// </summary>
        RulesCheckResult IGameFlowController.EndTurnChecked() => ((IGameFlowController) this).ChooseActionChecked(0);

        public abstract IGameFlowController CreateControllerSnapshot(GameField gameField);
    }
}
