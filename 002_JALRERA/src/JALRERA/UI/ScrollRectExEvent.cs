/*
 * UnityEvent carrying the clicked GameObject; it passes scroll clicks to list items.
 */
namespace JALRERA.UI
{
	using UnityEngine;

	public class ScrollRectExEvent : UnityEngine.Events.UnityEvent<GameObject> { }
}
