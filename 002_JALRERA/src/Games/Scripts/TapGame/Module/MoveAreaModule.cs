/*
 * Picks random points inside one of three BoxCollider2D areas. AreaRandomPosition samples the
 * chosen collider's bounding rectangle and retries until the point lies inside the collider, up to
 * a fixed number of tries.
 */
using PrimeFramework.Event;
using UnityEngine;
using System;

namespace Games.Scripts.TapGame.Module
{
    public class MoveAreaModule : IndependentModule
    {
        /// <summary>
        /// Cap on sampling attempts, so the loop ends even if the collider never reports a hit.
        /// </summary>
        private const int TryRandomNumber = 100;
        
        /// <summary>
        /// 左の移動範囲
        /// </summary>
        [SerializeField]
        private BoxCollider2D _leftCollider2D;

        /// <summary>
        /// 右の移動範囲
        /// </summary>
        [SerializeField]
        private BoxCollider2D _rightCollider2D;
    
        /// <summary>
        /// 真ん中の移動範囲
        /// </summary>
        [SerializeField]
        private BoxCollider2D _centerCollider2D;

        public enum Direction
        {
            Left,
            Center,
            Right,
        }

        public Vector3 AreaRandomPosition(Direction direction)
        {
            BoxCollider2D collider2D;

            switch (direction)
            {
                case Direction.Left:
                    collider2D = _leftCollider2D;
                    break;
                case Direction.Center:
                    collider2D = _centerCollider2D;
                    break;
                case Direction.Right:
                    collider2D = _rightCollider2D;
                    break;
                default:
                    // An enum value outside the three listed ones throws instead of picking an
                    // area.
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }

            // Bounds are the world-space axis-aligned box, which can include points outside a
            // rotated or offset collider; the OverlapPoint check below handles that.
            var bound = collider2D.bounds;

            var center = bound.center;
            var x = 0f;
            var y = 0f;
            
            // 対象の座標が拡張範囲内出なけれrばランダム値を生成する。

            var tryCount = 0;
            
            do
            {
                x = UnityEngine.Random.Range(center.x - bound.extents.x, center.x + bound.extents.x);
                y = UnityEngine.Random.Range(center.y - bound.extents.y, center.y + bound.extents.y);
                tryCount++;

            } while (collider2D.OverlapPoint(new Vector2(x, y)) == false && tryCount <= TryRandomNumber);

            // Depth is fixed at 1 whatever the collider's z.
            return new Vector3(x, y, 1f);
        }
    }
}
