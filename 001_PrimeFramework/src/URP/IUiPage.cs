/*
 * Extends the common page notifications with a string key identifying the page.
 */
using PrimeFramework.Event;
using UniRx;

namespace PrimeFramework.URP
{
    public interface IUiPage : ICommonUiPageBehavior
    {
        string Key { get; }
    }
}
