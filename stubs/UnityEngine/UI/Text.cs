// Stand-in for Unity's UnityEngine.UI.Text (the engine is not here): a label's string and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
