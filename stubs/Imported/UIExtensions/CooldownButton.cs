// Stand-in for Unity UI Extensions' CooldownButton (a source-imported Unity asset), in the namespace the
// project's example refers to: a pressed button starts a cooldown of CooldownTimeout seconds of game
// time; CooldownTimeElapsed runs from 0 up to CooldownTimeout (where it rests when ready).
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions.Examples
{
    public class CooldownButton : MonoBehaviour, IPointerDownHandler
    {
        public float CooldownTimeout = 5f;
        public float CooldownTimeElapsed { get; private set; }
        public bool CooldownActive { get; private set; }

        void Awake()
        {
            CooldownTimeElapsed = CooldownTimeout;
        }

        void Update()
        {
            if (!CooldownActive) return;
            CooldownTimeElapsed = Mathf.Min(CooldownTimeElapsed + Time.deltaTime, CooldownTimeout);
            if (CooldownTimeElapsed >= CooldownTimeout) CooldownActive = false;
        }

        /// <summary>Starts the cooldown unless one is running.</summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (CooldownActive) return;
            CooldownActive = true;
            CooldownTimeElapsed = 0f;
        }
    }
}
