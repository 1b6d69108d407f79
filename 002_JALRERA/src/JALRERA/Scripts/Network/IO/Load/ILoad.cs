using System;

namespace JALRERA.Scripts.Network.IO.Load
{
    /// <summary>
    /// Reads a T from one place (local file, Firebase, server).
    /// </summary>
    public interface ILoad<T>
    {
        IObservable<T> LoadAsObservable(ILoadCondition condition);
    }
}
