/*
 * Turns a binary stream into Card objects by reading a card type tag and handing the rest of the
 * stream to a factory for that type. The factory table is built once, when the lazily created
 * singleton is first requested. The constructor scans the executing assembly for every concrete
 * Card subclass, creates a throwaway instance to learn its CardType, and registers a closure that
 * creates a fresh instance and lets it deserialize its own data. Parse then needs only the tag to
 * pick the factory.
 */
using System;
using System.IO;
using Bang.GameLogic.GameFlowControllers;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Bang.GameLogic.Cards
{
    public class CardParser
    {
        private delegate Card ParsingFunction(BinaryReader reader, GameField gameField);

        private static CardParser _instance;
        private static readonly object s_lock = new object();

        private Dictionary<CardType, ParsingFunction> _parserMethods = new Dictionary<CardType, ParsingFunction>();

        public static CardParser Singleton
        {
            get {
                // The fast path skips the lock once the instance exists. The second null check
                // inside the lock stops two racing threads from both constructing it.
                if (_instance != null)
                {
                    return _instance;
                }

                lock (s_lock) 
                {
                    if (_instance == null)
                    {
                        _instance = new CardParser();
                    }
                }

                return _instance;
            }
        }

        private CardParser()
        {
            Type abstractType = typeof(Card);
        
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(type => abstractType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface))
            {
                if (type.GetConstructor(Type.EmptyTypes) == null)
                {
                    // Every Card subclass needs a parameterless constructor, both to read its
                    // CardType here and to create instances in the factory below.
                    throw new NotImplementedException("Type " + type.Name + " inheriting from Card doesn't have an empty constructor");
                }

                // If two classes report the same CardType, the one scanned later replaces the
                // earlier entry.
                CardType cardType = ((Card) Activator.CreateInstance(type)).CardType;
                    
                _parserMethods[cardType] = (reader, gameField) => {
                        Card card = (Card) Activator.CreateInstance(type);
                        card.Deserialize(reader, gameField);
                        return card;
                    };
            }
        }

        public Card Parse(BinaryReader reader, GameField gameField)
        {
            CardType cardType = Card.DeserializeCardType(reader);
        
            if (_parserMethods.TryGetValue(cardType, out ParsingFunction parse))
            {
                return parse(reader, gameField);
            }
            else
            {
                // An unknown type tag yields a placeholder NoneCard instead of an exception, and
                // Parse reads nothing further from the stream.
                return new NoneCard(CardSuit.Spades, CardValue.Ace);
            }
        }
    }
}
