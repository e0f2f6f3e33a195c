// Stand-in for Unity's UnityEngine.TextAsset (Unity is not here): the text of a file under Resources/.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
