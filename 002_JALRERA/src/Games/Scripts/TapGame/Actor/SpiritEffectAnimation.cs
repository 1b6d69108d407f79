/*
 * Flies a splash effect along a fixed looping path to a target point, then destroys its object.
 */
using UnityEngine;

namespace Games.Scripts.TapGame.Actor
{
    public class SpiritEffectAnimation : MonoBehaviour
    {
        [SerializeField] private Animator _spiritEffect = null;

        public void Play(Vector3 targetPosition,Transform parent)
        {
            _spiritEffect.SetTrigger("Splash");
            // Reparenting to the given parent takes the effect out of the actor's hierarchy, so it
            // keeps playing after the actor moves or is removed.
            _spiritEffect.transform.SetParent(parent);
            _spiritEffect.transform.localScale = Vector3.one * 0.1f;
            var position = _spiritEffect.transform.localPosition;
            // The waypoints swing left, up, right and back down around the starting local position
            // at z = -1, then end at targetPosition.
            var path = new[]
            {
                position,
                new Vector3(position.x - 1f, position.y, -1),
                new Vector3(position.x, position.y + 0.5f, -1),
                new Vector3(position.x + 1f, position.y, -1),
                new Vector3(position.x + 2f, position.y, -1),
                new Vector3(position.x + 1f, position.y - 0.2f, -1),
                new Vector3(position.x, position.y - 0.3f, -1),
                targetPosition,
            };
            // A one-second move in local space; the completion callback on this object destroys
            // it.
            iTween.MoveTo(gameObject, iTween.Hash("path", path, "easeType", iTween.EaseType.easeInOutCirc,
                "time", 1f, "islocal", true, "oncomplete", "OnSpiritEffectAnimationCompleted",
                "oncompletetarget", gameObject));
        }

        private void OnSpiritEffectAnimationCompleted()
        {
            Destroy(gameObject);
        }
    }
}
