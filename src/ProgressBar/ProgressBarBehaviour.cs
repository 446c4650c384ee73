using ProgressBar.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ProgressBar
{
    /// <summary>
    /// A bar whose filler width follows a percentage (0 to 100) between the filler's minimum and
    /// its full width. The optional text shows "current/maximum" once a maximum is set, else the
    /// percentage.
    /// </summary>
    public class ProgressBarBehaviour : MonoBehaviour
    {
        public RectTransform m_FillRect;
        public Text m_AttachedText;
        /// <summary>Raised the frame after the filler reaches 100%, when a fill animation would end.</summary>
        public UnityEvent onComplete = new UnityEvent();

        private readonly ProgressValue m_Value = new ProgressValue(0, 100);
        private FillerProperty m_FillerInfo;
        private float m_MaxTextValue;
        private float m_CurrentTextValue;
        private bool m_Completing;

        private FillerProperty FillerInfo
        {
            get
            {
                // The filler's width as laid out is its full width.
                if (m_FillerInfo == null)
                    m_FillerInfo = new FillerProperty(0, m_FillRect != null ? m_FillRect.sizeDelta.x : 0);
                return m_FillerInfo;
            }
        }

        public void SetCurrentValue(float percent)
        {
            SetFillerSizeAsPercentage(percent);
        }

        public void SetFillerSizeAsPercentage(float percent)
        {
            m_Value.Set(System.Math.Clamp(percent, 0f, 100f));
            m_Completing = percent >= 100f;
            m_CurrentTextValue = m_MaxTextValue * m_Value.Normalized;
            if (m_FillRect != null)
            {
                float width = FillerInfo.MinWidth + (FillerInfo.MaxWidth - FillerInfo.MinWidth) * m_Value.Normalized;
                m_FillRect.sizeDelta = new Vector2(width, m_FillRect.sizeDelta.y);
            }
            UpdateText();
        }

        public void SetMaximumTextValue(float value)
        {
            m_MaxTextValue = value;
            UpdateText();
        }

        public void SetCurrentTextValue(float value)
        {
            m_CurrentTextValue = value;
            UpdateText();
        }

        public void ResetBarValues()
        {
            m_MaxTextValue = 0;
            SetFillerSizeAsPercentage(0);
        }

        void Update()
        {
            if (!m_Completing) return;
            m_Completing = false;
            onComplete.Invoke();
        }

        private void UpdateText()
        {
            if (m_AttachedText == null) return;
            m_AttachedText.text = m_MaxTextValue > 0
                ? (int)m_CurrentTextValue + "/" + (int)m_MaxTextValue
                : m_Value.PercentAsInt + "%";
        }
    }
}
