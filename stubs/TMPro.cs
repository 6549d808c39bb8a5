// Stand-in for the TextMeshPro text package: a label that keeps its text and looks; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public enum TextAlignmentOptions { Center }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public readonly RectTransform rectTransform = new RectTransform();
        public TMP_FontAsset font;
        public Color color;
        public float fontSize;
        public TextAlignmentOptions alignment;

        public string text { get; private set; }

        public void SetText(string text) { this.text = text; }
    }
}
