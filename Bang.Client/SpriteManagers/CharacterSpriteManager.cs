/*
 * Supplies a portrait sprite for each character type from sprites assigned in the Inspector,
 * reached through a singleton that lives as long as its scene. Unlike the card lookup, a character
 * type without a case throws an ArgumentException naming the value instead of returning a
 * fallback.
 */
using System;
using Bang.GameLogic.Characters;
using UnityEngine;

namespace Bang.Client.SpriteManagers
{
    internal class CharacterSpriteManager : MonoBehaviour
    {
        public static CharacterSpriteManager? Singleton { get; private set; }

        [SerializeField] private Sprite bartCassidy;
        [SerializeField] private Sprite blackJack;
        [SerializeField] private Sprite calamityJanet;
        [SerializeField] private Sprite elGringo;
        [SerializeField] private Sprite jesseJones;
        [SerializeField] private Sprite jourdonnais;
        [SerializeField] private Sprite kitCarlson;
        [SerializeField] private Sprite luckyDuke;
        [SerializeField] private Sprite paulRegret;
        [SerializeField] private Sprite pedroRamirez;
        [SerializeField] private Sprite roseDoolan;
        [SerializeField] private Sprite sidKetchum;
        [SerializeField] private Sprite slabTheKiller;
        [SerializeField] private Sprite suzyLafayette;
        [SerializeField] private Sprite vultureSam;
        [SerializeField] private Sprite willyTheKid;

        public Sprite GetSprite(CharacterType c)
        {
            // Each of the sixteen CharacterType cases needs its field assigned in the Inspector,
            // or the lookup returns a missing sprite.
            return c switch
            {
                CharacterType.BartCassidy => bartCassidy,
                CharacterType.BlackJack => blackJack,
                CharacterType.CalamityJanet => calamityJanet,
                CharacterType.ElGringo => elGringo,
                CharacterType.JesseJones => jesseJones,
                CharacterType.Jourdonnais => jourdonnais,
                CharacterType.KitCarlson => kitCarlson,
                CharacterType.LuckyDuke => luckyDuke,
                CharacterType.PaulRegret => paulRegret,
                CharacterType.PedroRamirez => pedroRamirez,
                CharacterType.RoseDoolan => roseDoolan,
                CharacterType.SidKetchum => sidKetchum,
                CharacterType.SlabTheKiller => slabTheKiller,
                CharacterType.SuzyLafayette => suzyLafayette,
                CharacterType.VultureSam => vultureSam,
                CharacterType.WillyTheKid => willyTheKid,
                _ => throw new ArgumentException($"Given CharacterType isn't supported: {c}")
            };
        }

        public Sprite GetSprite(Character c)
        {
            // Reads only the character's CharacterType, so this overload behaves exactly like the
            // enum overload, including the exception.
            return GetSprite(c.CharacterType);
        }

        private void Awake()
        {
            // A later duplicate removes only its own component, so the first instance keeps
            // serving lookups.
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            Singleton = this;
        }

        private void OnDestroy()
        {
            // Clearing the field only for the registered instance keeps a destroyed duplicate from
            // unsetting it.
            if (Singleton == this)
            {
                Singleton = null;
            }
        }
    }
}
