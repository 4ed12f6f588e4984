// Stand-in for TMPro (TextMesh Pro): a UI text that keeps its string; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
