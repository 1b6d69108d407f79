using UnityEngine;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットの演出
    /// <para>Only the enemy index is used; Settings.LotteryEnemy picks one per session.</para>
    /// </summary>
    public class SlotStagingController : MonoBehaviour
    {
        /// <summary>
        /// 敵キャラ（Beginner: Cat to Owl, other grades: Ogre to Dragon）
        /// </summary>
        public enum EnemyIndex
        {
            None,
            Cat,
            Ghost,
            Mashroom,
            Owl,
            Ogre,
            Witch,
            Panda,
            Dragon,
        }
    }
}
