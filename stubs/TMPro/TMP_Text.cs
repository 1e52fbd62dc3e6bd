// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI and TextMeshPro, and the assets they use. Text keeps what is set
// on it; the characters it shows are computed from the text, rich-text tags taken out (a sprite tag is one character).
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex(
            @"<(/?)(b|i|u|s|color|size|sprite|link|alpha|mark|font|font-weight|material|align|br|voffset|cspace|mspace|indent|line-height|line-indent|lowercase|uppercase|allcaps|smallcaps|margin|nobr|noparse|page|pos|rotate|space|style|sub|sup|width|gradient)((=|\s)[^<>]*)?>",
            RegexOptions.IgnoreCase);

        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] TMP_SpriteAsset m_spriteAsset;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMin = 18f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] float m_characterSpacing;
        [SerializeField] float m_lineSpacing;
        [SerializeField] float m_wordSpacing;
        [SerializeField] bool m_isRichText = true;
        [SerializeField] int m_maxVisibleCharacters = 99999;

        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] string m_parsedFrom;
        [NonSerialized] string m_parsedText = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        /// <summary>
        /// Auto-sizing is only stored here: fontSize never changes to fit the rect, unlike TextMesh
        /// Pro, which picks a size between fontSizeMin and fontSizeMax.
        /// </summary>
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public float wordSpacing { get => m_wordSpacing; set => m_wordSpacing = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

        // The text as shown: rich-text tags taken out, a line break for <br>, one character for a sprite.
        public string GetParsedText()
        {
            if (m_parsedFrom == m_text && m_parsedFrom != null) return m_parsedText;
            m_parsedFrom = m_text;
            if (!m_isRichText) return m_parsedText = m_text;
            var sb = new StringBuilder();
            int last = 0;
            bool noparse = false;
            foreach (Match m in s_Tag.Matches(m_text))
            {
                string name = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (noparse && !(closing && name == "noparse")) continue;
                sb.Append(m_text, last, m.Index - last);
                last = m.Index + m.Length;
                if (name == "noparse") noparse = !closing;
                else if (name == "br" && !closing) sb.Append('\n');
                else if (name == "sprite" && !closing) sb.Append('\u25A1');
            }
            sb.Append(m_text, last, m_text.Length - last);
            return m_parsedText = sb.ToString();
        }

        public int characterCount => textInfo.characterCount;

        /// <summary>
        /// The count is recomputed from the parsed text on every read, so it follows a new text at
        /// once, and it is the only field filled; in TextMesh Pro textInfo follows the text only
        /// once the mesh is regenerated, as by ForceMeshUpdate.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null) m_textInfo = new TMP_TextInfo();
                m_textInfo.characterCount = GetParsedText().Length;
                return m_textInfo;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
