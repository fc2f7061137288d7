// Stand-in for TextMeshPro's UI text component: the text it shows.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic { public string text = ""; }
}
