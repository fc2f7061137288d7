/*
 * Copies a demo video from streaming assets into persistent storage and then plays it full screen
 * over and over, waiting a fixed delay before each play. On Android the source is read through
 * WWW, because streaming assets there are not plain files. On other platforms it is copied with
 * File.Copy. If the persistent copy already exists, nothing is read again.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace GenieInBottle
{
    public class DemoPlayer : MonoBehaviour
    {
        public float DelayInSeconds;

        private string filePath;

        // Use this for initialization
        private void Start()
        {
            var fileName = "GenieDemo.mp4";

            var sourcePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
            filePath = System.IO.Path.Combine(Application.persistentDataPath, fileName);

            byte[] data;

            // Later starts reuse the existing copy, so the source is only read when the persistent
            // file is absent.
            if (!System.IO.File.Exists(filePath))
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    var clip = new WWW(sourcePath);
                    // Busy-waits on the main thread until the request finishes, so Start blocks
                    // for the whole read.
                    while (!clip.isDone)
                    {
                    }
                    data = clip.bytes;
                    System.IO.File.WriteAllBytes(filePath, data);
                }
                else if (File.Exists(sourcePath))
                {
                    data = System.IO.File.ReadAllBytes(sourcePath);
                    System.IO.File.Copy(sourcePath, filePath);
                }
            }

            StartCoroutine(PlayVideo());
        }

        private IEnumerator PlayVideo()
        {
            while(true)
            {
                yield return new WaitForSeconds(DelayInSeconds);
                // Each pass waits DelayInSeconds and then plays the video; CancelOnInput lets a
                // tap end playback early, after which the loop waits again.
                Handheld.PlayFullScreenMovie(filePath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            }
        }
    }
}
