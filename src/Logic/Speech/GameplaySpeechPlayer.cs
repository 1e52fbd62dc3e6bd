// Logic.Speech (the maker's own library): GameplaySpeechPlayer, the text-to-speech reader of the gameplay's
// dialogue and pop-ups. A new dialogue line interrupts the one being read; pop-ups wait their turn after it.
// Each line is read for as long as its words take at the reading speed.
using System.Collections.Generic;
using UnityEngine;

namespace Logic.Speech
{
    public class GameplaySpeechPlayer : MonoBehaviour
    {
        [SerializeField] float wordsPerSecond = 2.5f;

        readonly Queue<string> m_Popups = new Queue<string>();
        string m_Dialogue;
        string m_Reading;
        float m_ReadingLeft;

        public void ReceiveDialogueText(string text)
        {
            m_Dialogue = text;
            Read(text);
        }

        public void ReceivePopupText(string text)
        {
            if (m_Reading == null) Read(text);
            else m_Popups.Enqueue(text);
        }

        // Stops the dialogue being read; pop-ups still waiting are read next.
        public void StopAllDialogue()
        {
            if (m_Reading != null && m_Reading == m_Dialogue) ReadNext();
            m_Dialogue = null;
        }

        void Update()
        {
            if (m_Reading == null) return;
            m_ReadingLeft -= Time.unscaledDeltaTime;
            if (m_ReadingLeft <= 0f) ReadNext();
        }

        void ReadNext()
        {
            if (m_Popups.Count > 0) Read(m_Popups.Dequeue());
            else m_Reading = null;
        }

        void Read(string text)
        {
            m_Reading = text;
            int words = string.IsNullOrWhiteSpace(text) ? 0 : text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries).Length;
            m_ReadingLeft = words / Mathf.Max(0.1f, wordsPerSecond);
        }
    }
}
