/*
 * Fixed palette of UI colours, with a new Color built on every read. Components are 0 to 1 floats,
 * 153f/255f converts an 8-bit channel to that range, and alpha stays at 1.
 */
using UnityEngine;

namespace JALRERA.Utility
{
	public struct Colors
	{	
		public static Color pink
		{
			get
			{
				return new Color(1f, 0f, 255f / 255f);
			}
		}

		public static Color orange
		{
			get
			{
				return new Color(1f, 153f / 255f, 0f);
			}
		}

		public static Color lightYellow
		{
			get
			{
				return new Color(1f, 1f, 153f / 255f);
			}
		}

		public static Color lightPink
		{
			get
			{
				return new Color(1f, .8f, 1f);
			}
		}

		public static Color lightOrange
		{
			get
			{
				return new Color(1f, .75f, .5f);
			}
		}

		public static Color silver
		{
			get
			{
				return new Color(.9f, .9f, .9f);
			}
		}

		public static Color bronze
		{
			get
			{
				return new Color(.9f, .7f, .6f);
			}
		}
	}
}
