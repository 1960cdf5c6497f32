// Stand-in for TextMeshPro's TMP_Text and FontStyles, written from the project's callers (RandomText,
// TestMeshProControls): a graphic that keeps its text and font style flags.
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Underline = 2, Strikethrough = 4, Highlight = 8 }

    public class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text;
        [UnityEngine.SerializeField] protected FontStyles m_fontStyle;

        public string text
        {
            get => m_text;
            set
            {
                m_text = value;
                SetVerticesDirty();
            }
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set
            {
                m_fontStyle = value;
                SetVerticesDirty();
            }
        }
    }
}
