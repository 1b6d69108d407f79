/*
 * Sets SystemManager to FrameRate.Row while this component is enabled and back to FrameRate.High
 * when it is disabled.
 */
using JALRERA.Manager;
using UnityEngine;

namespace JALRERA.Games
{
    /// <summary>
    /// Loadings 管理
    /// </summary>
    public class LoadingsScene : MonoBehaviour
    {
        private void OnEnable()
        {
            SystemManager.ChangeFrameRate(FrameRate.Row);
        }

        private void OnDisable()
        {
            SystemManager.ChangeFrameRate(FrameRate.High);
        }
    }
}
