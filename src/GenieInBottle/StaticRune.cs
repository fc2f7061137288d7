/*
 * Rounds a tiled sprite's dimensions to multiples of SpriteLength on each axis, then adds a
 * BoxCollider2D.
 */
using UnityEngine;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dTiledSprite))]
    public class StaticRune : MonoBehaviour
    {
        private const int SpriteLength = 17;

        private void Awake()
        {
            var tiledSprite = GetComponent<tk2dTiledSprite>();
            // A width of 40 gives 40/17 ≈ 2.35, which rounds to 2 and becomes 34. A width of 8
            // rounds to 0 and becomes 0.
            tiledSprite.dimensions = new Vector2(Mathf.Round(tiledSprite.dimensions.x / SpriteLength) * SpriteLength, Mathf.Round(tiledSprite.dimensions.y / SpriteLength) * SpriteLength);
            gameObject.AddComponent<BoxCollider2D>();
        }
    }
}
