/*
 * Scene-lifetime manager with no members that the examples bind modules under.
 */
using PrimeFramework.DI;

namespace PrimeFramework.Common.Example
{
    public class EmptyManager : DestroyedManager
    {
    }
}
