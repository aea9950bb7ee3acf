// Stands in for Unity's UI (not Unity): the values the scripts set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Slider : Component
    {
        public float value;
        public float maxValue = 1;
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }
}
