// Stand-in for Unity UI Extensions' SoftMaskScript (a source-imported Unity asset): masks its graphic
// by a mask texture; CutOff (0-1) is the share of the mask that is cut away. As the library does, it
// gives its Graphic a material of its own and writes CutOff to that material's "_CutOff" every frame
// (nothing is drawn here; `show` lists the material's values).
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        private float cutOff;
        private Material mat;

        public float CutOff { get { return cutOff; } set { cutOff = Mathf.Clamp01(value); } }

        void Start()
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.material = mat = new Material(Shader.Find("UI Extensions/SoftMaskShader"));
            }
        }

        void Update()
        {
            if (mat != null)
            {
                mat.SetFloat("_CutOff", cutOff);
            }
        }
    }
}
