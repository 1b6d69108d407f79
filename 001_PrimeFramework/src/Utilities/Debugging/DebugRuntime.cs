/*
 * Log has an empty body, so calls to it do nothing. CallerMember maps the runtime's constructor,
 * static constructor and finalizer names to readable words.
 */
namespace PrimeFramework.Utilities.Debugging
{
	public static class DebugRuntime
	{
		public static void Log(string msg, int stackNumber = 1)
		{
		}

		private static string CallerMember(string callerMemberLine)
		{
			switch (callerMemberLine)
			{
				case ".ctor" :
					return "Constructor";
				
				case ".cctor":
					return "StaticConstructor";
				
				case "Finalize":
					return "Destructor";
			}
			return callerMemberLine;
		}
	}
}
