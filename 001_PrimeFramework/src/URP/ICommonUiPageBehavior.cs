/*
 * Groups the close, suspend and resume notifications that a UI page exposes to subscribers.
 */
using PrimeFramework.Event;
using UniRx;

namespace PrimeFramework.URP
{
    public interface ICommonUiPageBehavior
    {
        IEventerReader<Unit> Closed { get; }

        IEventerReader<Unit> Suspended { get; }

        IEventerReader<Unit> Resumed { get; }
    }
}
