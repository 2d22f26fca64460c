// Stand-in for TextMeshPro's TMP_Text / TextMeshProUGUI (TMPro): holds its text (printed by the engine stand-in when it changes) and a per-character vertex colour mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, IShownText
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public string ShownText { get { return m_text; } }

        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        TMP_TextInfo m_textInfo;
        string m_meshText;

        /// <summary>The mesh of the last built text; rebuilt when the text has changed since, as a canvas update would.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_meshText != m_text) ForceMeshUpdate();
                return m_textInfo;
            }
        }

        /// <summary>Rebuilds textInfo: one character per char of the text, four vertices each in the colour of the text.</summary>
        public void ForceMeshUpdate()
        {
            m_textInfo = new TMP_TextInfo();
            m_meshText = m_text;
            int count = m_text.Length;
            m_textInfo.characterCount = count;
            m_textInfo.lineCount = count == 0 ? 0 : m_text.Split('\n').Length;
            m_textInfo.characterInfo = new TMP_CharacterInfo[count];
            var colors = new Color32[count * 4];
            Color32 c = color;
            for (int i = 0; i < count; i++)
            {
                m_textInfo.characterInfo[i].vertexIndex = i * 4;
                for (int v = 0; v < 4; v++) colors[i * 4 + v] = c;
            }
            m_textInfo.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
        }

        /// <summary>Pushes the edited vertex data to the renderer; there is none here, so the values just stay in textInfo.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
