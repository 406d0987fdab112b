/*
 * Scrolls this object's main texture sideways each frame: a positive speed advances the offset by
 * smoothed frame time, and the material's offset is always reapplied.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    private Renderer renderer;
    public float speed = 0.0f;
    public float offset = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(speed > 0)
            offset += Time.smoothDeltaTime * speed;
        renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }
}
