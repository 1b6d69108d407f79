namespace JALRERA.UI
{
	using PrimeFramework.Event;
	using UnityEngine;
	using Utage;

	/// <summary>
	/// Base of the scene roots: Start calls OnStart.
	/// </summary>
	public abstract class BaseScene : MonoBehaviour, ISubcriber
	{
		[SerializeField] protected Camera _mainCamera;
		[SerializeField] protected Canvas _mainCanvas;

		private AdvEngine _engine;

		/// <summary>
		/// The scene's story engine, looked up when first read (null while none is loaded).
		/// </summary>
		protected AdvEngine Engine
		{
			get
			{
				if (_engine == null)
					_engine = FindObjectOfType<AdvEngine>();

				return _engine;
			}
		}

		private void Start()
		{
			OnStart();
		}

		protected virtual void OnStart()
		{
		}
	}
}
