/*
 * Keeps one persistent music source across scenes and picks a track each time a scene loads. Menu
 * scenes get the menu clip, and other scenes use their level's track when one is set, else the
 * default game clip. The first instance starts the menu clip and subscribes to scene loads.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GenieInBottle
{
    [RequireComponent(typeof(AudioSource))]
    public class MusicPlayer : MonoBehaviour
    {
        public AudioClip MenuMusic;
        public AudioClip DefaultGameMusic;
        public LevelsInformation levelsInformation;
        public SceneField[] menuScenes;

        private AudioSource audioSource;
        private static MusicPlayer instance;

        private void Awake()
        {
            // A second copy is destroyed at once, so only the first one plays and handles scene
            // loads.
            if (instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            audioSource = GetComponent<AudioSource>();
            audioSource.clip = MenuMusic;
            audioSource.Play();

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var music = DefaultGameMusic;
            var foundMenu = false;

            if (menuScenes != null)
            {
                for (var i = 0; i < menuScenes.Length; i++)
                {
                    if (string.Compare(scene.name, menuScenes[i].GetSceneName(), ignoreCase: true) == 0)
                    {
                        music = MenuMusic;
                        foundMenu = true;
                        break;
                    }
                }
            }

            // "BaseScene" skips the level lookup, so it plays the default game clip unless it is
            // listed as a menu scene.
            if (!foundMenu && string.Compare(scene.name, "BaseScene", ignoreCase: true) != 0)
            {
                var levelInfo = levelsInformation.GetLevelInformation(scene.name);
                if(levelInfo != null && levelInfo.musicTrack != null)
                {
                    music = levelInfo.musicTrack;
                }
            }

            // Restarting only on a clip change lets the same track play on without a break across
            // scenes that share it.
            if(audioSource.clip != music)
            {
                audioSource.clip = music;
                audioSource.Play();
            }
        }
    }
}
