// Stand-in for Utage's language manager: localized texts by key.
namespace Utage
{
    public abstract class LanguageManagerBase
    {
        private static LanguageManagerBase _instance;

        public static LanguageManagerBase Instance => _instance ?? (_instance = new LanguageManager());

        /// <summary>The text for the key. No language sheet ships with the game, so a key reads as itself.</summary>
        public string LocalizeText(string key) => key;
    }

    public class LanguageManager : LanguageManagerBase
    {
    }
}
