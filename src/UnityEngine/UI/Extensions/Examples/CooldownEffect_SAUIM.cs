namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// This will store the CooldownButton and make a 'shield' like effect using a mask ring around a icon.
    /// </summary>
    [RequireComponent(typeof(SoftMaskScript))]
    public class CooldownEffect_SAUIM : MonoBehaviour
    {
        // Stores a link to the Cooldown button we are using
        public UnityEngine.UI.Extensions.Examples.CooldownButton cooldown;

        // Temporary varible to the link the soft mask script.
        private SoftMaskScript sauim;

        private void Start()
        {
            if (cooldown == null)
            {
                Debug.LogError("Missing Cooldown Button assignment");
                enabled = false;
            }

            // Get a link to teh softmask script.
            sauim = GetComponent<SoftMaskScript>();
        }

        private void Update()
        {
            // Example of making a mask based on a float (0-1) only works if the image is radial, and mask is ring.
            sauim.CutOff = Mathf.Lerp(0, 1, cooldown.CooldownTimeElapsed / cooldown.CooldownTimeout);
        }
    }
}
