// Stand-in for the Xft weapon-trail effect's XWeaponTrail (XftWeapon): no trail is drawn; StopSmoothly fades it out and then deactivates its GameObject, as the real one does.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
        private bool fading;
        private float fadeTime;
        private float fadeElapsed;

        public void StopSmoothly(float fadeTime)
        {
            fading = true;
            this.fadeTime = fadeTime;
            fadeElapsed = 0f;
        }

        private void Update()
        {
            if (!fading) return;
            fadeElapsed += Time.deltaTime;
            if (fadeElapsed >= fadeTime)
            {
                fading = false;
                gameObject.SetActive(false);
            }
        }
    }
}
