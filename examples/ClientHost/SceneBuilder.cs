/*
 * Build creates one root object per component type listed for the scene, and Fill then gives each
 * null serialized field a value chosen by Create from the field's type and name. A field can get a
 * shared mixer, a named sprite or string, a prefab built from s_prefabs, an object of the same
 * name already under the owner's root, a component already on the owner, or a new child object.
 * New children start hidden when s_hidden lists them, and new components are filled in turn, up to
 * depth 8. Connect wires each new control to its owner's handler by naming convention, and
 * AddButtonsForHandlers adds buttons for click handlers that no field covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bang.Client.Localization;
using Bang.Client.Misc;
using Bang.Client.Music;
using Bang.Client.Scenes.CharacterChoice;
using Bang.Client.Scenes.ConnectingToServer;
using Bang.Client.Scenes.GameField;
using Bang.Client.Scenes.LobbiesList;
using Bang.Client.Scenes.LobbyScene;
using Bang.Client.Scenes.MainMenu;
using Bang.Client.Scenes.ServerList;
using Bang.Client.Scenes.ServerScene;
using Bang.Client.Scenes.Settings;
using Bang.Client.SpriteManagers;
using Bang.Client.Utils;
using Bang.Networking.ClientSide;
using Bang.Networking.ServerSide;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Bang.Examples.ClientHost
{
    /// <summary>
    /// Builds each scene from the project's own components, as the engine would load it from its
    /// scene file: every serialized field gets a blank object of its type, prefabs get the
    /// components and named children the code looks up, and controls call the handler that the
    /// scene would connect them to.
    /// </summary>
    internal static class SceneBuilder
    {
        /// <summary>
        /// Each listed type becomes its own root object named after the type.
        /// </summary>
        private static readonly Dictionary<string, Type[]> s_scenes = new Dictionary<string, Type[]>
        {
            [ScenesNames.MainMenu] = new[] { typeof(MainMenuScreen), typeof(ClientCommunicationManager), typeof(MainThreadDispatcher), typeof(BackgroundMusicManager), typeof(LocaleSelector), typeof(CreditsViewer) },
            [ScenesNames.Settings] = new[] { typeof(SettingsScreen), typeof(LocaleSelector) },
            [ScenesNames.ServerList] = new[] { typeof(ServerListScreen) },
            [ScenesNames.Server] = new[] { typeof(ServerScreen), typeof(ServerCommunicationManager) },
            [ScenesNames.ConnectingToServer] = new[] { typeof(ConnectingToServerScreen) },
            [ScenesNames.LobbiesList] = new[] { typeof(LobbiesListScreen) },
            [ScenesNames.Lobby] = new[] { typeof(LobbyScreen) },
            [ScenesNames.CharacterChoice] = new[] { typeof(CharacterChoiceScreen), typeof(CharacterSpriteManager), typeof(RoleSpriteManager) },
            [ScenesNames.GameField] = new[] { typeof(GameFieldScreen), typeof(CardSpriteManager), typeof(CharacterSpriteManager), typeof(RoleSpriteManager), typeof(GameHistoryViewer), typeof(EscapeMenu), typeof(CardDropArea), typeof(ClientChosenAsTargetHighlight) },
        };

        /// <summary>
        /// The prefabs the code instantiates: their components, and named children holding a text
        /// that a field of theirs refers to.
        /// </summary>
        private static readonly Dictionary<string, (Type[] components, (string child, string field)[] texts)> s_prefabs = new Dictionary<string, (Type[], (string, string)[])>
        {
            ["serverRecordPrefab"] = (new[] { typeof(ServerRecordPrefabInitializer), typeof(ServerRecordPrefabClickHandler) }, new[] { ("ID", ""), ("ServerName", "serverNameText"), ("ServerSocket", "serverSocketText") }),
            ["lobbyPrefab"] = (new[] { typeof(LobbyPrefab) }, new (string, string)[0]),
            ["playerInLobbyPrefab"] = (new[] { typeof(PlayerInLobbyPrefabInitializer) }, new (string, string)[0]),
            ["characterButtonPrefab"] = (new[] { typeof(CharacterButton) }, new (string, string)[0]),
            ["cardInHandPrefab"] = (new[] { typeof(CardInHandPrefabManager), typeof(CardDragHandler), typeof(CanvasGroup), typeof(CardViewer) }, new (string, string)[0]),
            ["playerCardInFrontPrefab"] = (new[] { typeof(PlayerCardInFrontPrefab), typeof(CardViewer) }, new (string, string)[0]),
            ["opponentInfoPrefab"] = (new[] { typeof(OpponentInfoPrefabManager) }, new (string, string)[0]),
            ["cardPrefab"] = (new[] { typeof(CardViewer) }, new (string, string)[0]),
            ["actionAgainstRulesLabelPrefab"] = (new[] { typeof(ActionAgainstRulesLabel) }, new (string, string)[0]),
            ["cardToChoosePrefab"] = (new[] { typeof(CardToChoosePrefab) }, new (string, string)[0]),
            ["actionToChoosePrefab"] = (new[] { typeof(GameActionToChoosePrefab) }, new (string, string)[0]),
            ["gameHistoryLogPrefab"] = (new[] { typeof(GameHistoryLogPrefabManager) }, new (string, string)[0]),
        };

        /// <summary>
        /// Parts that a scene holds hidden until the code shows them.
        /// </summary>
        private static readonly HashSet<string> s_hidden = new HashSet<string>
        {
            "createLobbyForm", "findLobbyForm", "joiningLobbyFailedOverlay", "changeLobbySettingsForm", "gotKickedPopup",
            "lobbyIdCopiedToClipboardMessage", "startGameButton", "lobbySettingsButton", "readyButton", "editServerDoneButton",
            "waitingForOthersText", "disclaimers", "chooseCardOverlay", "chooseGameActionOverlay", "drawForEffectOverlay",
            "gameOverOverlay", "overlay", "areYouSureToDisconnectPopup", "audioVideoSettingsForm@EscapeMenu", "okButton@DrawForEffectOverlay",
            "sheriffViewer", "outlawViewer", "renegadeViewer", "deputyViewer", "cardToDrawFor", "characterAbilityToDrawFor",
            "drawnCardContainer", "cardsCountContainer", "chosenHighlight", "gameHistoryScrollView",
        };

        /// <summary>
        /// Controls whose handler is not named after them.
        /// </summary>
        private static readonly Dictionary<string, string> s_handlers = new Dictionary<string, string>
        {
            ["volumeSlider"] = "OnVolumeChange",
            ["lobbyCapacitySlider"] = "OnCapacitySliderValueChanged",
        };

        /// <summary>
        /// One mixer for every AudioMixer field of every scene; Program reads the volume from it.
        /// </summary>
        public static AudioMixer MainAudioMixer { get; } = new AudioMixer { name = "mainAudioMixer" };

        public static void Build(string sceneName)
        {
            // A scene name not in s_scenes makes the dictionary lookup throw.
            foreach (var type in s_scenes[sceneName])
            {
                var gameObject = new GameObject(type.Name);
                Fill(gameObject.AddComponent(type), 0);
            }
        }

        private static void Fill(Component component, int depth)
        {
            var type = component.GetType();
            // Only null fields are filled, so fields that already hold a value keep it.
            foreach (var field in SerializedFields(type).Where(f => f.GetValue(component) == null))
            {
                object value = Create(component, field, depth);
                // A null from Create (unknown type or past the depth limit) leaves the field null.
                if (value != null)
                    field.SetValue(component, value);
            }

            switch (component)
            {
                // ScrollRect is matched before MonoBehaviour, so it gets its content and scrollbar
                // children but no handler buttons.
                case ScrollRect scrollRect:
                    scrollRect.content = (RectTransform)Child(component.gameObject, "content").transform;
                    scrollRect.verticalScrollbar = Child(component.gameObject, "verticalScrollbar").AddComponent<Scrollbar>();
                    break;
                case MonoBehaviour behaviour:
                    AddButtonsForHandlers(behaviour);
                    break;
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Walks the class and its bases up to, but not including, MonoBehaviour; DeclaredOnly
            // yields each field once, from the class that declares it.
            for (; type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                        yield return field;
        }

        private static object Create(Component owner, FieldInfo field, int depth)
        {
            var type = field.FieldType;
            // These types are handled before the depth check, so they are filled at any depth;
            // sprites and strings are named after the field so the screen shows which one is used.
            if (type == typeof(AudioMixer))
                return MainAudioMixer;
            if (type == typeof(LocalizedString))
                return new LocalizedString { TableEntryReference = field.Name };
            if (type == typeof(Sprite))
                return new Sprite { name = field.Name };
            if (type == typeof(AudioClip[]))
                return Enumerable.Range(1, 3).Select(i => new AudioClip { name = "clip" + i, length = 1 }).ToArray();
            // Stops the recursion through component fields whose types refer to each other; deeper
            // fields stay null.
            if (depth > 8)
                return null;
            // Each field named in s_prefabs gets a newly built prefab, even when several fields
            // share the name.
            if (type == typeof(GameObject) && s_prefabs.ContainsKey(field.Name))
                return Prefab(field.Name, depth);
            // Reuses an object with the field's name anywhere under the owner's root, so
            // components naming the same field share one object.
            if (type == typeof(GameObject) && Named(owner.transform.root, field.Name) is { } shared)
                return shared;
            if (type == typeof(GameObject))
            {
                var child = Child(owner.gameObject, field.Name, HiddenAtStart(owner, field));
                // A field name ending in Button gets a Button, e.g. resetButton calls
                // OnResetButtonClick.
                if (field.Name.EndsWith("Button"))
                    Connect(owner, field.Name, child.AddComponent<Button>());
                return child;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A component of the type already on the owner's own object is reused instead of
                // adding a child.
                var existing = OwnComponent(owner.gameObject, type);
                if (existing != null)
                    return existing;
                var child = Child(owner.gameObject, field.Name, HiddenAtStart(owner, field));
                var component = child.AddComponent(type);
                // A new text component shows its field name, so the printed screen tells which
                // field it is.
                if (component is TMP_Text label)
                    label.text = field.Name;
                // The new component is filled before Connect, so its own fields exist when its
                // handler runs.
                Fill(component, depth + 1);
                Connect(owner, field.Name, component);
                return component;
            }
            return null;
        }

        /// <summary>
        /// An object of the scene that several of its parts refer to by the same name.
        /// </summary>
        private static GameObject Named(Transform parent, string name)
        {
            // Depth-first: each child is checked and then searched before its next sibling, and
            // the first match wins; the parent itself is never compared.
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.gameObject.name == name)
                    return child.gameObject;
                if (Named(child, name) is { } found)
                    return found;
            }
            return null;
        }

        private static Component OwnComponent(GameObject gameObject, Type type) =>
            gameObject.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == gameObject && type.IsInstanceOfType(c));

        private static bool HiddenAtStart(Component owner, FieldInfo field) =>
            s_hidden.Contains(field.Name) || s_hidden.Contains(field.Name + "@" + owner.GetType().Name);

        private static GameObject Child(GameObject parent, string name, bool hidden = false)
        {
            var child = new GameObject(name, false);
            child.transform.SetParent(parent.transform, false);
            // Hidden children start inactive, so Program's Find and Screen skip them until the
            // code activates them.
            child.SetActive(!hidden);
            return child;
        }

        private static GameObject Prefab(string fieldName, int depth)
        {
            var (components, texts) = s_prefabs[fieldName];
            // The prefab's name drops the suffix, e.g. "cardInHandPrefab" becomes "cardInHand".
            var prefab = Engine.CreatePrefab(fieldName.Substring(0, fieldName.Length - "Prefab".Length));
            // Text children are added before the components so their fields can be pointed at them
            // below.
            foreach (var (childName, _) in texts)
                Child(prefab, childName).AddComponent<TMP_Text>();
            foreach (var type in components)
                prefab.AddComponent(type);
            // Only components on the prefab root are filled, and they are copied to a list first
            // because Fill adds children with components of their own.
            foreach (var component in prefab.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == prefab).ToList())
            {
                // Sets the private field named in the table, e.g. serverNameText to the ServerName
                // child's text; a component without that field is skipped.
                foreach (var (childName, textField) in texts.Where(t => t.field != ""))
                    component.GetType().GetField(textField, BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(component, prefab.transform.Find(childName).GetComponent<TMP_Text>());
                Fill(component, depth + 1);
            }
            return prefab;
        }

        /// <summary>
        /// A control calls the handler of its owner that is named after it, as the scene connects
        /// them: resetButton calls OnResetButtonClick, fullScreenToggle calls
        /// OnFullScreenToggleValueChanged, nicknameInputField calls OnNicknameInputFieldEndEdit.
        /// </summary>
        private static void Connect(Component owner, string fieldName, Component control)
        {
            // Example: fullScreenToggle gives the stem "OnFullScreenToggle".
            string stem = "On" + char.ToUpper(fieldName[0]) + fieldName.Substring(1);
            // An s_handlers entry replaces the whole handler name, e.g. volumeSlider always uses
            // OnVolumeChange whatever suffix is asked for.
            MethodInfo Handler(string name) => owner.GetType().GetMethod(s_handlers.GetValueOrDefault(fieldName, name), BindingFlags.Instance | BindingFlags.Public);
            switch (control)
            {
                // Buttons connect only to a parameterless Click handler; a control with no
                // matching handler stays unconnected.
                case Button button when Handler(stem + "Click") is { } click && click.GetParameters().Length == 0:
                    button.onClick.AddListener(() => click.Invoke(owner, null));
                    break;
                case Toggle toggle when Handler(stem + "ValueChanged") is { } changed:
                    toggle.onValueChanged.AddListener(v => changed.Invoke(owner, new object[] { v }));
                    break;
                case Slider slider when Handler(stem + "ValueChanged") is { } changed:
                    // A slider handler may take no parameters or the new value.
                    slider.onValueChanged.AddListener(v => changed.Invoke(owner, changed.GetParameters().Length == 0 ? null : new object[] { v }));
                    break;
                case TMP_Dropdown dropdown when Handler(stem + "ValueChanged") is { } changed:
                    dropdown.onValueChanged.AddListener(v => changed.Invoke(owner, new object[] { v }));
                    break;
                case TMP_InputField input when Handler(stem + "EndEdit") is { } endEdit:
                    input.onEndEdit.AddListener(v => endEdit.Invoke(owner, new object[] { v }));
                    break;
            }
        }

        /// <summary>
        /// The buttons a scene has for handlers that no field names: OnPlayButtonClick gets a
        /// playButton. An object whose script has OnClick is clicked itself.
        /// </summary>
        private static void AddButtonsForHandlers(MonoBehaviour behaviour)
        {
            foreach (var method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Skips methods with parameters, OnClick itself (called by Program's Click), names
                // not shaped On…Click, and double-click handlers.
                if (method.GetParameters().Length != 0 || method.Name == "OnClick" || !method.Name.StartsWith("On") || !method.Name.EndsWith("Click") || method.Name.EndsWith("DoubleClick"))
                    continue;
                // Example: OnPlayButtonClick has 17 characters, so Substring(3, 9) gives
                // "layButton", and with the lowered 'p' the name is playButton.
                string name = char.ToLower(method.Name[2]) + method.Name.Substring(3, method.Name.Length - "OnClick".Length - 1);
                // No button is added when a child of that name already exists or a serialized
                // field of that name creates or receives one.
                if (behaviour.transform.Find(name) != null || SerializedFields(behaviour.GetType()).Any(f => f.Name == name))
                    continue;
                // The added button starts visible and calls the handler directly.
                var button = Child(behaviour.gameObject, name).AddComponent<Button>();
                button.onClick.AddListener(() => method.Invoke(behaviour, null));
            }
        }
    }
}
