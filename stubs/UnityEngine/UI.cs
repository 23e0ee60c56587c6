// Stand-in for TextMeshPro's text and Unity UI's image: only the members that src/ and the example use.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount;
    }
}
