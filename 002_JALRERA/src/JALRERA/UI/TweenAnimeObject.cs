namespace JALRERA.UI
{
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// A panel placed in the scene (a help page): Show scales it in, its close button scales it out
	/// and hides it again.
	/// </summary>
	public class TweenAnimeObject : MonoBehaviour
	{
		[SerializeField] protected Button _btnClose;
		[SerializeField] protected GameObject _animationContents;

		protected virtual void Start()
		{
			if (_btnClose != null)
				_btnClose.OnClickAsObservable().Subscribe(_ => Close()).AddTo(this);
		}

		public void Show()
		{
			gameObject.SetActive(true);

			AnimationTarget.transform.localScale = Vector3.zero;
			iTween.ScaleTo(AnimationTarget, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutBack));
		}

		public void Close()
		{
			iTween.ScaleTo(AnimationTarget, iTween.Hash(
				"scale", Vector3.zero,
				"time", 0.4f,
				"easetype", iTween.EaseType.easeInQuint,
				"oncomplete", "CloseComplete",
				"oncompletetarget", gameObject));
		}

		/// <summary>
		/// Called by iTween ("oncomplete") when the close animation ends.
		/// </summary>
		public void CloseComplete()
		{
			gameObject.SetActive(false);
		}

		private GameObject AnimationTarget
		{
			get { return _animationContents != null ? _animationContents : gameObject; }
		}
	}
}
