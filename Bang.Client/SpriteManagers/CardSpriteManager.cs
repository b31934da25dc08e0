/*
 * Supplies a sprite for each card type and card suit from sprites assigned in the Inspector. Other
 * code reaches it through a singleton that is set in Awake and cleared in OnDestroy. Because
 * DontDestroyOnLoad is never called, that singleton lasts only as long as its scene. Lookups never
 * throw: any value without a case returns the none sprite.
 */
using Bang.GameLogic.Cards;
using UnityEngine;

namespace Bang.Client.SpriteManagers
{
    internal class CardSpriteManager : MonoBehaviour
    {
        public static CardSpriteManager? Singleton { get; private set; }

        /// <summary>
        /// The four suit sprites are served by the CardSuit overload; backside is served by the
        /// CardType overload, for CardType.Backside.
        /// </summary>
        [SerializeField] private Sprite spades;
        [SerializeField] private Sprite diamonds;
        [SerializeField] private Sprite clubs;
        [SerializeField] private Sprite hearts;
        [SerializeField] private Sprite backside;

        [SerializeField] private Sprite appaloosa;
        [SerializeField] private Sprite bang;
        [SerializeField] private Sprite barrel;
        [SerializeField] private Sprite beer;
        [SerializeField] private Sprite carabine;
        [SerializeField] private Sprite catBalou;
        [SerializeField] private Sprite stagecoach;
        [SerializeField] private Sprite duel;
        [SerializeField] private Sprite dynamite;
        [SerializeField] private Sprite generalStore;
        [SerializeField] private Sprite gatling;
        [SerializeField] private Sprite indians;
        [SerializeField] private Sprite jail;
        [SerializeField] private Sprite missed;
        [SerializeField] private Sprite mustang;
        [SerializeField] private Sprite panic;
        [SerializeField] private Sprite remington;
        [SerializeField] private Sprite saloon;
        [SerializeField] private Sprite schofield;
        [SerializeField] private Sprite volcanic;
        [SerializeField] private Sprite wellsFargo;
        [SerializeField] private Sprite winchester;
        /// <summary>
        /// Fallback sprite for CardType.None and for any card type or suit without its own case.
        /// </summary>
        [SerializeField] private Sprite none;


        public Sprite GetSprite(CardType cardType ) {
            // Enum members are paired with fields by hand, for example CardType.Barile returns the
            // barrel sprite. A new CardType added without a case here shows the none sprite
            // instead of failing.
            return cardType switch
            {
                CardType.Appaloosa => appaloosa,
                CardType.Bang => bang,
                CardType.Barile => barrel,
                CardType.Birra => beer,
                CardType.Carabine => carabine,
                CardType.CatBalou => catBalou,
                CardType.Diligenza => stagecoach,
                CardType.Duello => duel,
                CardType.Dinamite => dynamite,
                CardType.Emporio => generalStore,
                CardType.Gatling => gatling,
                CardType.Indiani => indians,
                CardType.Prigione => jail,
                CardType.Mancato => missed,
                CardType.Mustang => mustang,
                CardType.Panico => panic,
                CardType.Remington => remington,
                CardType.Saloon => saloon,
                CardType.Schofield => schofield,
                CardType.Volcanic => volcanic,
                CardType.WellsFargo => wellsFargo,
                CardType.Winchester => winchester,
                CardType.None => none,
                CardType.Backside => backside,
                _ => none
            };
        }
        
        public Sprite GetSprite (CardSuit suit) {
            // An unknown suit also gets the none sprite, not a suit image.
            return suit switch
            {
                CardSuit.Spades => spades,
                CardSuit.Diamonds => diamonds,
                CardSuit.Clubs => clubs,
                CardSuit.Hearts => hearts,
                _ => none
            };
        }
        
        private void Awake()
        {
            // A later duplicate removes only its own component, so the first instance stays the
            // singleton.
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            Singleton = this;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the field, so destroying a duplicate leaves the
            // singleton set.
            if (Singleton == this)
            {
                Singleton = null;
            }
        }
    }
}
