// Stand-in for Unity's UnityEngine.UI.Image (the engine is not here): the sprite, colour and fill of a UI image; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = System.Math.Clamp(value, 0f, 1f); }
        }
    }
}
