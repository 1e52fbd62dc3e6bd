// Stand-in for the Text Animator asset (Febucci): TextAnimatorPlayer, a typewriter. It writes the text into the
// text component beside it and shows one more character every few hundredths of a second (unscaled), raising
// onCharacterVisible for each and onTextShowed once all are shown; rich-text tags show at once.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI
{
    public class TextAnimatorPlayer : MonoBehaviour
    {
        [Serializable]
        public class CharEvent : UnityEvent<char> { }

        static readonly Regex Tag = new Regex("<[^<>]*>");

        [SerializeField] float waitForNormalChars = 0.03f;

        public UnityEvent onTextShowed = new UnityEvent();
        public CharEvent onCharacterVisible = new CharEvent();

        string visibleText = "";
        int shownCharacters;
        float wait;
        bool typing;

        internal override bool Ticks => true;

        public void ShowText(string text)
        {
            text = text ?? "";
            visibleText = Tag.Replace(text, "");
            shownCharacters = 0;
            wait = 0f;
            typing = true;
            SetOnTextComponent("text", text);
            SetOnTextComponent("maxVisibleCharacters", 0);
        }

        // Shows the rest of the text at once.
        public void SkipTypewriter()
        {
            while (typing) ShowNextCharacter();
        }

        internal override void EngineUpdate()
        {
            if (!typing || !isActiveAndEnabled) return;
            wait -= Time.unscaledDeltaTime;
            while (typing && wait <= 0f)
            {
                ShowNextCharacter();
                wait += waitForNormalChars;
            }
        }

        void ShowNextCharacter()
        {
            if (shownCharacters < visibleText.Length)
            {
                char c = visibleText[shownCharacters++];
                SetOnTextComponent("maxVisibleCharacters", shownCharacters);
                onCharacterVisible.Invoke(c);
            }
            if (shownCharacters < visibleText.Length) return;
            typing = false;
            onTextShowed.Invoke();
        }

        // The text component (TextMeshPro's or the UI's) is found by its members, to leave this asset apart from the UI.
        void SetOnTextComponent(string member, object value)
        {
            foreach (var component in GetComponents<Component>())
            {
                var property = component.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == member && p.CanWrite && p.PropertyType == value.GetType());
                if (property == null) continue;
                property.SetValue(component, value);
                return;
            }
        }
    }
}
