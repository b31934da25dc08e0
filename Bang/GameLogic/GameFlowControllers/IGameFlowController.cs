/*
 * Contract for whatever currently drives the game's rules, such as the standard flow, a
 * lethal-damage recovery or a character ability. Each player action is routed through a Checked
 * method that returns a rules result; the defaults refuse the action, so an implementer overrides
 * only the actions it accepts. Snapshots write a type byte followed by controller data. The byte
 * is read on its own to choose the implementation, which then reads its data.
 */
using System.IO;
using Bang.GameLogic.Cards;

namespace Bang.GameLogic.GameFlowControllers
{
    /**
     * A class that implements this interface takes control over the game and alters the normal execution flow.
     */
    public interface IGameFlowController
    {
        GameFlowControllerType ControllerType { get; }

        /// <summary>
        /// These default bodies refuse every action, so only ControllerType, EndTurnChecked, the
        /// two snapshot-data methods and CreateControllerSnapshot must be written by each
        /// implementer.
        /// </summary>
        public RulesCheckResult DrawFromDrawingDeckChecked() => RulesCheckResult.CannotDrawNow;
        
        public RulesCheckResult PlayCardFromHandChecked(int cardIndex) => RulesCheckResult.CannotPlayCardsFromHandNow;
        
        RulesCheckResult EndTurnChecked();
        
        public RulesCheckResult DiscardFromHandChecked(int cardIndex) => RulesCheckResult.CannotDiscardFromHandNow;

        public RulesCheckResult UseCardInFrontChecked(int cardIndex) => RulesCheckResult.CannotUseCardsInFrontNow;

        public RulesCheckResult ChooseCardChecked(int cardIndex) => RulesCheckResult.CannotChooseActionNow;

        public RulesCheckResult ChooseTargetChecked(int position) => RulesCheckResult.CannotChooseTargetNow;

        public RulesCheckResult ChooseActionChecked(int actionIndex) => RulesCheckResult.CannotChooseActionNow;
        
        public bool IsTargetValid(int position) => false;


        /// <summary>
        /// Sealed so that every snapshot starts with the type byte that GameFlowControllerParser
        /// reads first.
        /// </summary>
        public sealed void SerializeAsSnapshot(BinaryWriter writer)
        {
            writer.Write((byte) ControllerType);
            SerializeSnapshotData(writer);
        }

        protected void SerializeSnapshotData(BinaryWriter writer);
        
        public sealed void DeserializeAsSnapshot(BinaryReader reader, GameField gameField)
        {
            // This does not read the type byte, which the caller must already have consumed with
            // DeserializeGameFlowControllerType.
            DeserializeSnapshotData(reader, gameField);
        }

        protected void DeserializeSnapshotData(BinaryReader reader, GameField gameField);

        IGameFlowController CreateControllerSnapshot(GameField gameField);

        public static GameFlowControllerType DeserializeGameFlowControllerType(BinaryReader reader)
        {
            return (GameFlowControllerType) reader.ReadByte();
        }
    }
}
