using System;
using System.IO;

using Bang.GameLogic.Cards;
using Bang.GameLogic.Cards.InterfaceCards;
using Bang.GameLogic.GameFlowControllers;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// Jourdonnais.
	/// Character - Bang!: L'Età dell'Oro.
	/// This character can draw a card instead of using the missed card
	/// effect of a Bang card that he has just targeted.
	/// If it's a Hearts card, he avoids the effect.
	/// </summary>
	/// <see cref="Character" />
	/// <seealso cref="GameLogic.GameFlowControllers.IGameFlowController" />
	public sealed class Jourdonnais : Character, IGameFlowController {
		/// <summary>
		/// Captured in UseAbility, before PutInControl makes this character the controller, so the
		/// card stays reachable when a Hearts draw has to trigger its missed effect.
		/// </summary>
		private IRequireMissedEffectCard _missableCard;
		/// <summary>
		/// Stays null until the draw for this use is made. A second draw attempt is rejected with
		/// CardDrawnAlready, and EndTurnChecked draws first if it is still null.
		/// </summary>
		private Card _drawnCard;

		/// <summary>Gets the type of the character.</summary>
		/// <value>
		/// The type of the character.
		/// </value>
		public override CharacterType CharacterType =>
			CharacterType.Jourdonnais;

		/// <summary>Gets the maximum health.</summary>
		/// <value>
		/// The maximum health.
		/// </value>
		/// <see cref="Character.MaxHealth" />
		public override int MaxHealth => 4;

		/// <summary>
		/// Gets the type of the controller.
		/// </summary>
		/// <value>
		/// The type of the controller.
		/// </value>
		/// <see cref="GameFlowControllerType" />
		public GameFlowControllerType ControllerType =>
			GameFlowControllerType.JourdonnaisCharacter;

		/// <summary>
		/// Initializes a new instance of the <see cref="Jourdonnais"/> class.
		/// </summary>
		/// <see cref="Character.Character()" />
		public Jourdonnais() : base() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Jourdonnais"/> class.
		/// </summary>
		/// <param name="gameField">The game field.</param>
		/// <see cref="Character.Character(GameField)" />
		public Jourdonnais(GameField gameField) : base(gameField) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Jourdonnais"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="gf">The gf.</param>
		/// <see cref="Jourdonnais(GameField)" />
		private Jourdonnais(Jourdonnais other, GameField gf) : this(gf) {
		}

		/// <summary>
		/// Creates a snapshot of this instance.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>A snapshot of the current instance.</returns>
		/// <see cref="Character.CreateSnapshot(Player, GameField)" />
		/// <see cref="Jourdonnais(Jourdonnais, GameField)" />
		public override Character CreateSnapshot(Player owner, GameField gameField) =>
			new Jourdonnais(this, gameField);

		/// <summary>
		/// Determines whether this instance can use its ability.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can use its ability; otherwise, <c>false</c>.
		/// </returns>
		/// <see cref="Character.UseAbility()" />
		public override Boolean CanUseAbility() =>
			this.GameField.SpecialGameFlowController is IRequireMissedEffectCard &&
			this.GameField.CurrentPlayer.TemporaryTurnState.CanUseCharacterAbility;

		/// <summary>
		/// Uses this instance's ability.
		/// </summary>
		/// <see cref="Character.UseAbility()" />
		protected override void UseAbility() {
			// Saved before the phase and controller change so that EndTurnChecked can return to
			// the flow that was interrupted.
			this.SaveOriginalTurnContext();
			// CanUseAbility requires the special controller to be an IRequireMissedEffectCard, so
			// this cast relies on that check having passed.
			this._missableCard = ((IRequireMissedEffectCard)this.GameField.SpecialGameFlowController);
			// Reset on each use. Otherwise the card from an earlier use would block the new draw
			// with CardDrawnAlready.
			this._drawnCard = null;

			// Allows one use per targeting. Notify turns the ability back on at the next
			// TargetedByBangEffect.
			this.Owner.TemporaryTurnState.CanUseCharacterAbility = false;
			this.GameField.PutInControl(this);
			this.GameField.TurnPhase = TurnPhase.DrawingForEffect;
			this.GameField.CharacterAbilityInEffect = this;
		}

		/// <summary>
		/// Notifies the specified with the passed data.
		/// </summary>
		/// <param name="notification">The notification.</param>
		/// <param name="notifiedBy">The object which has notified the event.</param>
		/// <param name="data">The data.</param>
		/// <see cref="Notification" />
		/// <see cref="Card.Notify(Notification, Object, Object[])" />
		/// <see cref="Character.Notify(Notification, Object, Object[])" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, Object, Object, Object, Object)" />
		/// <see cref="GameFieldEvents.AddNotification(Notification, Object, params Object[])" />
		public override void Notify(Notification notification, Object notifiedBy, params Object[] data) {
			// Each time the owner is targeted by a BANG!, the ability can be used once more.
			if(notification == Notification.TargetedByBangEffect) {
				this.Owner.TemporaryTurnState.CanUseCharacterAbility = true;
			}
		}

		#region IGameFlowController implementation

		void IGameFlowController.SerializeSnapshotData(BinaryWriter writer) =>
			this.SerializeOwner(writer);

		void IGameFlowController.DeserializeSnapshotData(BinaryReader reader, GameField gameField) {
			this.GameField = gameField;
			this.DeserializeOwner(reader);
		}

		IGameFlowController IGameFlowController.CreateControllerSnapshot(GameField gameField) =>
			new Jourdonnais(this, gameField);

		/// <summary>
		/// Draws the from drawing deck, checking the game rules.
		/// </summary>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.DrawFromDrawingDeckChecked()" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.DrawFromDrawingDeckChecked() {
			// The ability allows one draw per use. A repeated request leaves the state unchanged.
			if(this._drawnCard != null) {
				return RulesCheckResult.CardDrawnAlready;
			}
			// The card goes to the discard deck at once. It stays visible only through
			// CardDrawnForEffect while the phase shows it.
			this._drawnCard = this.GameField.DrawCard();
			this.GameField.CardDrawnForEffect = this._drawnCard;
			this.GameField.AddToDiscardDeck(this._drawnCard);
			this.GameField.TurnPhase = TurnPhase.ShowingCardDrawnForEffect;
			return RulesCheckResult.Ok;
		}

		/// <summary>
		/// Ends the turn, checking the game rules.
		/// </summary>
		/// <returns>
		/// A RulesCheckResult immediately without changing the state
		/// of the game, if the game rules conditions are not satisfied.
		/// Otherwise, returns RulesCheckResult.Ok.
		/// </returns>
		/// <see cref="IGameFlowController.EndTurnChecked()" />
		/// <see cref="RulesCheckResult" />
		RulesCheckResult IGameFlowController.EndTurnChecked() {
			// Ending before drawing performs the draw instead and does not end the ability. A
			// second EndTurnChecked call is needed to resolve it.
			if(this._drawnCard == null) {
				return ((IGameFlowController)this).DrawFromDrawingDeckChecked();
			}
			// The original context is restored and control is released before MissedEffect runs,
			// so the missed effect resolves under the interrupted flow rather than this one.
			this.RestoreOriginalTurnContext();
			this.GameField.RemoveFromControl(this);
			// Only a Hearts card cancels the BANG!. With any other suit the ability simply ends
			// and the effect still applies.
			if(this._drawnCard.Suit == CardSuit.Hearts) {
				this._missableCard.MissedEffect();
			}
			return RulesCheckResult.Ok;
		}
		#endregion
	}
}
