/*
 * Shows the time limit for a two- or three-star result on the current level and fades once the
 * level timer passes it. Awake finds child parts by path. Start reads the level's limits by the
 * genie's scene name and writes the limit as mm:ss. Update compares Timer.Instance.Time with those
 * limits every frame.
 */
using UnityEngine;
using Milavia.TinyPubSub;
using GenieInBottle.Messages;
using Milavia.Unity;

namespace GenieInBottle
{
    public class StarsTimeLimitDisplay : MonoBehaviour
    {

        public LevelsInformation levelsInformation;

        public StarsTimerDisplayMode displayMode;

        private tk2dTextMesh timeDisplay;
        private tk2dSprite starOne;
        private tk2dSprite starTwo;
        private tk2dSprite starThree;
        private tk2dSprite sprite;
        private new Renderer renderer;

        private int twoStarsTimeLimit;
        private int threeStarsTimeLimit;

        private void Awake()
        {
            sprite = GetComponent<tk2dSprite>();
            renderer = GetComponent<Renderer>();
            // Paths are relative to this transform, and a missing child throws from
            // GetComponentAtPath.
            timeDisplay = GetComponentAtPath<tk2dTextMesh>("TimeDisplay");
            starOne = GetComponentAtPath<tk2dSprite>("StarOne");
            starTwo = GetComponentAtPath<tk2dSprite>("StarTwo");
            starThree = GetComponentAtPath<tk2dSprite>("StarThree");
        }

        private void Start()
        {
            var levelInfo = levelsInformation.GetLevelInformation(Genie.Instance.gameObject.scene.name);
            threeStarsTimeLimit = levelInfo.threeStarsTimeLimit;
            twoStarsTimeLimit = levelInfo.twoStarsTimeLimit;
            // A display mode other than the two handled leaves the limit at 0 and shows 00:00.
            var timeLimit = 0;
            if (displayMode == StarsTimerDisplayMode.TwoStars)
            {
                timeLimit = levelInfo.twoStarsTimeLimit;
                starThree.gameObject.SetActive(false);
            }
            else if (displayMode == StarsTimerDisplayMode.ThreeStars)
            {
                timeLimit = levelInfo.threeStarsTimeLimit;
            }

            // 95 seconds gives 95/60 = 1 and 95%60 = 35, shown as 01:35. Commit applies the new
            // text to the mesh.
            timeDisplay.text = string.Format("{0:00}:{1:00}", timeLimit / 60, timeLimit % 60);
            timeDisplay.Commit();
        }

        private void Update()
        {
            // In ThreeStars mode, once the three-star limit passes, the background hides and the
            // text and stars drop to alpha 128 of 255. This repeats every frame after that.
            if (displayMode == StarsTimerDisplayMode.ThreeStars)
            {
                if (Timer.Instance.Time > threeStarsTimeLimit)
                {
                    var color = new Color32(255, 255, 255, 128 );
                    renderer.enabled = false;
                    timeDisplay.color = color;
                    starOne.color = color;
                    starTwo.color = color;
                    starThree.color = color;
                }
            }
            else if (displayMode == StarsTimerDisplayMode.TwoStars)
            {
                // Three time bands: no background up to the three-star limit, background shown up
                // to the two-star limit, then faded with the background hidden.
                if (Timer.Instance.Time <= threeStarsTimeLimit)
                {
                    renderer.enabled = false;
                }
                else if (Timer.Instance.Time > threeStarsTimeLimit && Timer.Instance.Time <= twoStarsTimeLimit)
                {
                    renderer.enabled = true;
                }
                else
                {
                    var color = new Color32(255, 255, 255, 128 );
                    renderer.enabled = false;
                    timeDisplay.color = color;
                    starOne.color = color;
                    starTwo.color = color;
                }
            }
        }

        /// <summary>
        /// Throws if no child exists at the path. A child that lacks T yields whatever GetComponent
        /// returns.
        /// </summary>
        private T GetComponentAtPath<T>(string path) where T : Component
        {
            var childTransform = transform.Find(path);
            if (childTransform == null)
            {
                throw new System.ArgumentException(string.Format("No gameObject at path \"{0}.\"", path));
            }

            return childTransform.GetComponent<T>();
        }
    }
}
