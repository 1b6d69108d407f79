/*
 * A BaseScene subclass holding three private methods with empty bodies.
 */
using JALRERA.Scripts.Network;
using JALRERA.UI;
using UniRx;

public class TestScene : BaseScene
{
    private void CheckUUID()
    {
        
    }

    private void LoadingUserData()
    {
        
    }

    private void LoadingMasterData()
    {
        
    }
}
