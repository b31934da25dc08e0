using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Bang.GameLogic.Characters {
	/// <summary>
	/// This class parses a character from the passed stream.
	/// </summary>
	public class CharacterParser {
		private static readonly Object s_lock = new Object();//Used for the double-checked lock
		private static CharacterParser _instance = null;//Instance of the Singleton

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>
		/// The singleton.
		/// </value>
		public static CharacterParser Singleton {
			get {
				//Double-checked lock for the Singleton pattern
				if(_instance != null) {
					// A fast path without the lock once the instance exists.
					return _instance;
				}
				lock(s_lock) {
					// Checked again under the lock, so two threads racing the first access build
					// only one parser.
					if(_instance == null) {
						_instance = new CharacterParser();
					}
					return _instance;
				}
			}
		}

		private Dictionary<CharacterType, ParsingMethod> _parserMethods = new Dictionary<CharacterType, ParsingMethod>();//Contains the delegates used to create the character of the given type

		private delegate Character ParsingMethod(BinaryReader reader, GameField gameField);

		/// <summary>
		/// Initializes a new instance of the <see cref="CharacterParser"/> class.
		/// </summary>
		private CharacterParser() {
			//Get all the types deriving from Character
			Type abstractType = typeof(Character);
			// Only the executing assembly is scanned. Character types defined in other assemblies
			// are never registered.
			IEnumerable<Type> derivedTypes = from type in Assembly.GetExecutingAssembly().GetTypes()
											 where abstractType.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface select type;

			//Create a parse method for each type
			foreach(Type type in derivedTypes) {
				//Use the candidate type as Character to get its character type
				ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
				// Every concrete Character needs a parameterless constructor. A missing one throws
				// on the first access to Singleton.
				if(constructor == null) {
					throw new NotImplementedException("Type " + type.Name + " inheriting from Character doesn't implement the empty constructor.");
				}
				// A throwaway instance is created only to read its CharacterType. If two types
				// report the same value, the later one overwrites the earlier.
				CharacterType cType = ((Character)Activator.CreateInstance(type)).CharacterType;
				this._parserMethods[cType] = delegate (BinaryReader reader, GameField gameField) {
					// A new instance is created for every parse, so parsed characters never share
					// state.
					Character c = (Character)Activator.CreateInstance(type);
					c.Deserialize(reader, gameField);
					return c;
				};
			}
		}

		/// <summary>
		/// Parses the specified stream.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="gameField">The game field.</param>
		/// <returns>The created character.</returns>
		public Character Parse(BinaryReader reader, GameField gameField) {
			CharacterType cType = Character.DeserializeCharacterType(reader);
			// A type with no registered parser throws KeyNotFoundException from the dictionary.
			return this._parserMethods[cType](reader, gameField);
		}
	}
}
