/*
 * Empty manager type that the TapGame modules are bound under.
 */
using PrimeFramework.DI;

namespace Games.Scripts.TapGame.Manager
{
    public class TapGameManager : DestroyedManager
    {
        
    }
}
