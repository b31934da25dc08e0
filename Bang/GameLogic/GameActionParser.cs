/*
 * Turns serialized bytes back into a GameAction by reading the type byte and invoking the
 * parameterless constructor of the class registered for that type. The registry is built once, by
 * reflection over the executing assembly, when the lazily created singleton is first requested.
 */
using Bang.GameLogic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Bang.GameLogic
{
    public class GameActionParser
    {
        private static readonly object s_lock = new object();
        private static GameActionParser _instance;
        public static GameActionParser Singleton
        {
            get
            {
                // Double-checked locking: the fast path skips the lock once the instance exists,
                // and the second check inside stops two threads from each creating one.
                if (_instance != null)
                    return _instance;

                lock (s_lock)
                {
                    if (_instance == null)
                        _instance = new GameActionParser();
                }
                return _instance;
            }
        }

        private delegate GameAction ParsingFunction(BinaryReader reader);
        private Dictionary<GameActionType, ParsingFunction> _parserMethods = new();

        private GameActionParser()
        {
            Type abstractType = typeof(GameAction);
            // Each concrete GameAction subclass in this assembly is registered; one without a
            // parameterless constructor makes construction throw NotImplementedException.
            foreach(Type type in Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => abstractType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface))
            {
                ConstructorInfo emptyConstructor = type.GetConstructor(Type.EmptyTypes);
                if(emptyConstructor == null)
                    throw new NotImplementedException($"Type {type.Name} inheriting from GameAction doesn't have an empty constructor");

                // A throwaway instance is built only to read ActionType; if two classes report the
                // same type, the one enumerated later replaces the earlier entry.
                GameAction instance = (GameAction)emptyConstructor.Invoke(Array.Empty<Object>());
                GameActionType actionType = instance.ActionType;

                _parserMethods[actionType] = reader =>
                { 
                    // Each parse builds a new instance, so only what DeserializeExtra reads is
                    // restored and the rest stays as the parameterless constructor leaves it.
                    var gameAction = (GameAction)emptyConstructor.Invoke(Array.Empty<Object>());
                    gameAction.Deserialize(reader);
                    return gameAction;
                };
            }
        }

        public GameAction Parse(BinaryReader reader)
        {
            // An unknown type byte is still consumed from the reader, and null is returned.
            var t = GameAction.DeserializeActionType(reader);
            if (_parserMethods.TryGetValue(t, out var parserMethod))
                return parserMethod(reader);
            return null;
        }
    }
}
