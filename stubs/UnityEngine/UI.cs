// Stand-in for the UnityEngine.UI namespace: the scripts only import it; one plain text component lives here.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
