/*
 * Counts frames over half-second windows of unscaled time and writes the average rate to a
 * tk2dTextMesh on the same object.
 */
using UnityEngine;

namespace GenieInBottle
{
    public class FramesPerSecondCounter : MonoBehaviour
    {
        private const float SamplingInterval = 0.5f;

        private tk2dTextMesh textMesh;

        private int frameCount;

        private float elapsedTime;

        void Awake()
        {
            this.textMesh = this.GetComponent<tk2dTextMesh>();

            this.elapsedTime = FramesPerSecondCounter.SamplingInterval;
            this.frameCount = 0;
        }

        void Update()
        {
            this.frameCount++;
            // Unscaled time keeps the reading correct when Time.timeScale is changed.
            this.elapsedTime -= Time.unscaledDeltaTime;

            // Clamping to zero drops any overshoot past the window, so the divisor below is
            // exactly SamplingInterval; for example, 30 frames gives 30 / 0.5 = 60.00 FPS.
            if (this.elapsedTime < 0.0f)
            {
                this.elapsedTime = 0;
            }

            if (this.elapsedTime <= 0.0f)
            {
                var elapsedTimePassed = FramesPerSecondCounter.SamplingInterval - this.elapsedTime;
                float fps = this.frameCount / elapsedTimePassed;

                // elapsedTime is zero at this point, so this restarts the window at 0.5 seconds.
                this.elapsedTime = FramesPerSecondCounter.SamplingInterval + this.elapsedTime;
                this.frameCount = 0;

                this.textMesh.text = fps.ToString("00.00 FPS");
                this.textMesh.Commit();
            }
        }
    }
}
