// Stand-in for Unity's legacy Text (UnityEngine.UI): holds its text, which the engine stand-in prints when it changes.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, IShownText
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public string ShownText { get { return m_Text; } }
    }
}
