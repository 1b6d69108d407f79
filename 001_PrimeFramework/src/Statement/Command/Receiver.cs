/*
 * Sample receiver that logs its Count when Display is called.
 */
using UnityEngine;

namespace PrimeFramework.Statement.Command
{
	public class Receiver
	{
		public int Count { get; set; }

		public void Display()
		{
			Debug.Log(string.Format("Action!\t{0}", Count));
		}
	}
}
