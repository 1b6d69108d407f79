/*
 * Scene-lifetime manager with no members, also marked as a subscriber.
 */
using PrimeFramework.DI;
using PrimeFramework.Event;

namespace PrimeFramework.Common.Manager
{
    public class EditManager : DestroyedManager, ISubcriber
    {
    }
}
