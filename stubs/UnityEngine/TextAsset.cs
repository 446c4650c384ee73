// Stand-in for Unity's UnityEngine.TextAsset (the engine is not here): the text of a data file.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public byte[] bytes
        {
            get { return Encoding.UTF8.GetBytes(text); }
        }
    }
}
