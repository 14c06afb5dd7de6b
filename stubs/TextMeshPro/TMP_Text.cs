// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI and TextMeshPro (text state on a Graphic, nothing drawn).
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36;

        public string text
        {
            get => m_text;
            set { if (m_text == value) return; m_text = value; SetLayoutDirty(); SetVerticesDirty(); }
        }

        public float fontSize { get => m_fontSize; set { m_fontSize = value; SetLayoutDirty(); } }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText) => text = sourceText;

        // Plain estimates of the laid-out size, rich-text tags left out: half an em per character, 1.2 em per line.
        string[] Lines => Regex.Replace(m_text ?? "", "<[^>]*>", "").Split('\n');
        public float preferredWidth { get { int n = 0; foreach (var l in Lines) n = Math.Max(n, l.Length); return n * m_fontSize * 0.5f; } }
        public float preferredHeight => string.IsNullOrEmpty(m_text) ? 0 : Lines.Length * m_fontSize * 1.2f;
    }

    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public float minWidth => 0;
        public float flexibleWidth => -1;
        public float minHeight => 0;
        public float flexibleHeight => -1;
        public int layoutPriority => 0;
    }

    public class TextMeshPro : TMP_Text { }
}
