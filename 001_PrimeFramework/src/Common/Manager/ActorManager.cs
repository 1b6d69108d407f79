/*
 * Scene-lifetime manager under which EditableActor finds the ActorControlModule.
 */
using PrimeFramework.DI;

namespace PrimeFramework.Common.Manager
{
    public class ActorManager : DestroyedManager
    {
    }
}
