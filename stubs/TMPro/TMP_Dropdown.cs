// Stand-in for TextMeshPro's TMP_Dropdown (TMPro): a list of options and the chosen index; setting the index fires onValueChanged as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        [UnityEngine.SerializeField] int m_Value;

        /// <summary>As Unity: ignored when unchanged or when there are no options, else clamped to the options and announced.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = value < 0 ? 0 : value > options.Count - 1 ? options.Count - 1 : value;
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
