// Stand-in for Unity's UnityEngine.UI.InputField (the engine is not here): holds the text typed into the field.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
