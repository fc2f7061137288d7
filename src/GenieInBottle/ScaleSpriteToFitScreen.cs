/*
 * Scales a tk2d sprite so it covers the camera's screen extents, in edit mode as well as play
 * mode, once in Awake and again every frame. It multiplies the sprite's scale by the larger of the
 * screen-to-renderer ratios on each axis, so both axes are covered and the other axis overflows.
 */
using UnityEngine;

namespace GenieInBottle
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(tk2dSprite))]
    public class ScaleSpriteToFitScreen : MonoBehaviour
    {
        private tk2dSprite sprite;
        private Renderer renderer;

        private void Awake()
        {
            sprite = GetComponent<tk2dSprite>();
            renderer = GetComponent<Renderer>();
            Execute();
        }

        private void Update()
        {
            Execute();
        }

        private void Execute()
        {
            // Nothing happens until a MainCamera instance exists.
            if (MainCamera.Instance != null)
            {
                var screenHeight = MainCamera.Instance.tk2dCamera.ScreenExtents.height;
                var screenWidth = MainCamera.Instance.tk2dCamera.ScreenExtents.width;
                var bgHeight = renderer.bounds.extents.y * 2;
                var bgWidth = renderer.bounds.extents.x * 2;

                var yScale = screenHeight / bgHeight;
                var xScale = screenWidth / bgWidth;
                // Screen 10x20 with a 5x5 sprite gives y 4 and x 2, so the scale is multiplied by
                // 4. On the next frame y is 1 and x is 0.5, so it multiplies by 1 and the size
                // holds steady.
                if (yScale > xScale)
                {
                    sprite.scale *= yScale;
                }
                else
                {
                    sprite.scale *= xScale;
                }
            }
        }
    }
}
