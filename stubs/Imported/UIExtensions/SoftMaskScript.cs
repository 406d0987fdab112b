// Stand-in for Unity UI Extensions' SoftMaskScript (a source-imported Unity asset): masks its graphic
// by a mask texture; CutOff (0-1) is the share of the mask that is cut away. Nothing is drawn here,
// so it only keeps the value, clamped to 0-1.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        private float cutOff;

        public float CutOff { get { return cutOff; } set { cutOff = Mathf.Clamp01(value); } }
    }
}
