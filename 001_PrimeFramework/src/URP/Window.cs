/*
 * Empty MonoBehaviour with no behavior of its own.
 */
using UnityEngine;
namespace PrimeFramework.URP
{
	public class Window : MonoBehaviour
	{
		
	}
}
