// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset): text labels that keep their
// text, font, line spacing and colour (alpha is the colour's alpha); nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";
        public TMP_FontAsset font;
        public float lineSpacing;

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
