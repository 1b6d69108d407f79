/*
 * Shows a score as text that floats up one unit over half a second and then destroys itself.
 */
using JALRERA.Utility;
using TMPro;
using UnityEngine;

namespace Games.Scripts.TapGame.Actor
{
    public class SpritTextEffectAnimation : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _txtSpilit = null;

        public void Play(int point)
        {
            _txtSpilit.text = point.Numbers();
            // Detached to the scene root, so the rise no longer follows the actor's movement or
            // removal.
            transform.SetParent(null);
            transform.localScale = Vector3.one * 0.01f;
            var position = transform.position;
            position.y = position.y+1;
            iTween.MoveTo(gameObject, iTween.Hash("position", position, "easetype", iTween.EaseType.easeOutCubic,
                "time", 0.5f, "oncomplete", "GetPointAnimationComplete", "oncompletetarget", gameObject));
        }

        private void GetPointAnimationComplete()
        {
            Destroy(gameObject);
        }
    }
}
