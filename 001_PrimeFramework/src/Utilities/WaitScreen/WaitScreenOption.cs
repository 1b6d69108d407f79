/*
 * Carries a wait screen's title, subtitle and description texts, each paired with its own Show
 * flag.
 */
namespace PrimeFramework.Utilities.WaitScreen
{
    public class WaitScreenOption
    {
        public string Title;
        public string SubTitle;
        public string Description;

        public bool ShowTitle;
        public bool ShowSubTitle;
        public bool ShowDescription;
    }
}
