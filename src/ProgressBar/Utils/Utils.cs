/*
 * Progress-bar helpers: FillerProperty holds a minimum and maximum width, and ProgressValue stores
 * a current and a maximum value and exposes the current one raw, truncated, normalized and as a
 * percentage.
 */
namespace ProgressBar.Utils
{
    public class FillerProperty
    {
        public float MaxWidth;
        public float MinWidth;

        public FillerProperty(float Min, float Max)
        {
            MinWidth = Min;
            MaxWidth = Max;
        }
    }

    public class ProgressValue
    {
        private float m_Value;
        private float m_MaxValue;

        public ProgressValue(float value, float MaxValue)
        {
            m_Value = value;
            m_MaxValue = MaxValue;
        }

        public void Set(float newValue)
        {
            m_Value = newValue;
        }

        public float AsFloat
        {
            get { return m_Value; }
        }

        public int AsInt
        {
            get { return (int)m_Value; }
        }

        public float Normalized
        {
            // For example, value 30 with max 120 gives 0.25 and PercentAsFloat gives 25. A max of
            // 0 gives Infinity or NaN under float division.
            get { return m_Value / m_MaxValue; }
        }

        public float PercentAsFloat
        {
            get { return Normalized * 100f; }
        }

        public float PercentAsInt
        {
            get { return (int)PercentAsFloat; }
        }
    }
}
