// Stand-in for Utage's extension methods that the game calls.
namespace UtageExtensions
{
    public static class UtageStringExtensions
    {
        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
    }
}
