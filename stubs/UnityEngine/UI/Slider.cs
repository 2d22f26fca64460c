// Stand-in for Unity's Slider (UnityEngine.UI): value clamped to minValue..maxValue; a change fires onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Plain fields: unlike Unity, changing the range never re-clamps value.
        /// </summary>
        public float minValue = 0f;
        public float maxValue = 1f;

        [SerializeField] float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
