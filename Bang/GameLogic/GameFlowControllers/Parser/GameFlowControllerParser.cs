/*
 * Rebuilds a game flow controller from a snapshot stream. On first use it finds every concrete
 * IGameFlowController type in the running assembly, creates one instance of each with its
 * parameterless constructor to learn its controller type byte, and keeps a factory per byte.
 * Parsing reads the byte, creates a new instance, and lets it read its own data. Character classes
 * that implement the interface are covered too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace Bang.GameLogic.GameFlowControllers.Parser
{
    public class GameFlowControllerParser
    {
        private static readonly object s_lock = new object();

        private static GameFlowControllerParser _instance;
        /// <summary>
        /// Lazily created with double-checked locking, so concurrent first calls still build only
        /// one parser and run the assembly scan once.
        /// </summary>
        public static GameFlowControllerParser Singleton
        {
            get
            {
                if (_instance != null)
                    return _instance;

                lock (s_lock)
                {
                    if (_instance == null)
                        _instance = new GameFlowControllerParser();
                }

                return _instance;
            }
        }

        private delegate IGameFlowController ParsingFunction(BinaryReader reader, GameField gameField);

        private Dictionary<GameFlowControllerType, ParsingFunction> _parserMethods = new Dictionary<GameFlowControllerType, ParsingFunction>();


        private GameFlowControllerParser()
        {
            Type abstractType = typeof(IGameFlowController);
            
            // Abstract bases such as ChooseActionAbilityCharacter and the interface itself are
            // skipped, because they cannot be constructed.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(type => abstractType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface))
            {
                ConstructorInfo emptyConstructor = type.GetConstructor(Type.EmptyTypes);

                // A concrete controller without a public parameterless constructor makes the
                // singleton's first use throw.
                if (emptyConstructor == null)
                    throw new NotImplementedException("Type " + type.Name +
                                                      " inheriting from IGameFlowController doesn't have an empty constructor");
                
                // A throwaway instance is built only to read ControllerType. If two types report
                // the same value, the later one in the scan replaces the earlier one in the table.
                GameFlowControllerType controllerType = ((IGameFlowController) emptyConstructor.Invoke(new object[] { })).ControllerType;
                
                _parserMethods[controllerType] =
                    (BinaryReader reader, GameField gameField) =>
                    {
                        // Each parse creates a new instance rather than reusing the probe, and
                        // deserialization then fills in its field and data.
                        var newController = (IGameFlowController) emptyConstructor.Invoke(new object[] { });
                        newController.DeserializeAsSnapshot(reader, gameField);
                        return newController;
                    };
            }
        }

        /// <summary>
        /// This returns null when the type byte matches no registered controller. By then the byte
        /// has been consumed and no data has been read.
        /// </summary>
        [CanBeNull]
        public IGameFlowController Parse(BinaryReader reader, GameField gameField)
        {
            GameFlowControllerType gameFlowControllerType = IGameFlowController.DeserializeGameFlowControllerType(reader);
            
            if (_parserMethods.TryGetValue(gameFlowControllerType, out var parsingFunction))
                return parsingFunction(reader, gameField);

            return null;
        }
    }
}
