// Plain stand-in for the engine's UI, event system, TextMeshPro and Localization packages (not
// available here): controls keep their values and call their listeners; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> _listeners = new List<Action>();

        public void AddListener(Action call) => _listeners.Add(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) => _listeners.Add(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T value)
        {
            foreach (var listener in _listeners.ToArray())
                listener(value);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int clickCount { get; set; } = 1;
        public GameObject pointerDrag { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using System.Collections.Generic;
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Outline : MonoBehaviour
    {
        /// <summary>
        /// Both default to zero here, while Unity's Outline starts with a half-transparent black
        /// colour and a distance of (1, -1).
        /// </summary>
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>
    /// A control holding a value; a change calls the listeners, as the engine's controls do.
    /// </summary>
    public class ValueSelectable<T> : Selectable
    {
        private T _value;

        public UnityEvent<T> onValueChanged { get; } = new UnityEvent<T>();

        protected T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : ValueSelectable<bool>
    {
        public bool isOn
        {
            get => Value;
            set => Value = value;
        }
    }

    public class Slider : ValueSelectable<float>
    {
        /// <summary>
        /// The value is not clamped in this stub, whereas Unity's Slider keeps it between minValue
        /// and maxValue.
        /// </summary>
        public float value
        {
            get => Value;
            set => Value = value;
        }
    }

    public class Scrollbar : Selectable
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here, since nothing is laid out, while Unity recalculates the layout of the
        /// given element and its children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace TMPro
{
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";

        public void SetText(string value) => text = value;
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public int characterLimit { get; set; }
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        /// <summary>
        /// What a user's typing does: the text, cut to the limit, then the end of the edit.
        /// </summary>
        public void Type(string value)
        {
            text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            onEndEdit.Invoke(text);
        }
    }

    public class TMP_Dropdown : ValueSelectable<int>
    {
        /// <summary>
        /// Plain strings here, whereas TMP_Dropdown's options are a list of OptionData entries,
        /// each with text and an image.
        /// </summary>
        public List<string> options { get; } = new List<string>();

        public int value
        {
            get => Value;
            set => Value = value;
        }

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);

        /// <summary>
        /// Does nothing in this stub, while TextMeshPro updates the shown caption to match the
        /// selected option.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }
}

namespace UnityEngine.Localization
{
    public class Locale
    {
        public string Identifier { get; }

        public Locale(string identifier)
        {
            Identifier = identifier;
        }

        public override string ToString() => Identifier;
    }

    /// <summary>
    /// No translations are shipped: the text is the key itself.
    /// </summary>
    public class LocalizedString
    {
        public string TableEntryReference { get; set; } = "";

        /// <summary>
        /// Unity's Localization looks the entry up in the string table for the selected locale;
        /// this stub answers with the entry reference itself.
        /// </summary>
        public string GetLocalizedString() => TableEntryReference;
    }
}

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName { get; private set; }

        public static implicit operator TableReference(string name) => new TableReference { TableCollectionName = name };
    }

    public class StringTableEntry
    {
        private readonly string _key;

        public StringTableEntry(string key)
        {
            _key = key;
        }

        public string GetLocalizedString() => _key;
    }

    /// <summary>
    /// Answers every key with an entry whose text is the key itself.
    /// </summary>
    public class StringTable
    {
        public StringTableEntry GetEntry(string key) => new StringTableEntry(key);
    }
}

namespace UnityEngine.Localization.Settings
{
    using System.Collections.Generic;
    using UnityEngine.Localization.Tables;

    public class LocalizedStringDatabase
    {
        public StringTable GetTable(TableReference tableReference) => new StringTable();
    }

    public class AvailableLocales
    {
        public List<Locale> Locales { get; } = new List<Locale> { new Locale("cs"), new Locale("en") };
    }

    public static class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static AvailableLocales AvailableLocales { get; } = new AvailableLocales();

        /// <summary>
        /// Nothing to load: waiting on it lasts one frame.
        /// </summary>
        public static object InitializationOperation => null;

        public static Locale SelectedLocale { get; set; }
    }
}
