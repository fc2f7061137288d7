/*
 * Holds an editor-authored list of worlds, each with ordered levels, and looks levels up by scene
 * name without regard to case. When the asset is enabled, and again from an inspector button, each
 * level's id, lock flag and back-reference to its world are filled from saved settings. The
 * next-level search carries on from a world's last level into the first level of the following
 * world, and UnlockNextLevel uses it to unlock and save that level.
 */
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace GenieInBottle
{
	[CreateAssetMenu(menuName = "Genie in a Bottle/Level Information")]
	public class LevelsInformation : ScriptableObject
	{
		public WorldInformation[] worlds;

		public LevelsInformation ()
		{
		}

		[Button("Reload from player prefs", ButtonSizes.Large)]
		public void ReloadFromPlayerPrefs ()
		{
			LoadFromPlayerPrefs ();
		}

		public LevelInformation GetLevelInformation (string levelName)
		{
			// Returns the first match in world order, then level order, or null when no level's
			// scene name matches.
			for (int i = 0; i < worlds.Length; i++) {
				var world = worlds [i];
				for (var j = 0; j < world.levels.Length; j++) {
					if (string.Compare (levelName, world.levels [j].level.GetSceneName (), ignoreCase: true) == 0) {
						return world.levels [j];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieves the information of the next level or <c>null</c> if there's no level after. It doesn't
		/// check for locks.
		/// </summary>
		/// <returns>The next level information.</returns>
		/// <param name="levelName">Level name.</param>
		public LevelInformation GetNextLevelInformation (string levelName)
		{
			for (int i = 0; i < worlds.Length; i++) {
				var world = worlds [i];
				for (var j = 0; j < world.levels.Length; j++) {
					if (string.Compare (levelName, world.levels [j].level.GetSceneName (), ignoreCase: true) == 0) {
						// Example: if a match is found at j = 2 in a world with three levels, the
						// next world's first level is returned, or null when there is no next
						// world.
						if (j < world.levels.Length - 1) {
							return world.levels [j + 1];
						} else {
							if (i < worlds.Length - 1) {
								return worlds [i + 1].levels [0];
							} else {
								return null;
							}
						}
					}
				}
			}
			return null;
		}

		public void UnlockNextLevel (string levelName)
		{
			var nextLevelInfo = GetNextLevelInformation (levelName);
			if (nextLevelInfo == null) {
				Debug.LogWarning (string.Format ("Not next level found for level {0}. Unable to unlock.", levelName));
			} else {
				nextLevelInfo.locked = false;
				Settings.SetLevelLock (nextLevelInfo.LevelId, nextLevelInfo.locked);
			}
		}

		private void OnEnable ()
		{
			LoadFromPlayerPrefs ();
		}

		private void LoadFromPlayerPrefs ()
		{
			for (int i = 0; i < worlds.Length; i++) {
				var world = worlds [i];
				for (var x = 0; x < world.levels.Length; x++) {
					var level = world.levels [x];
					level.LevelId = GetLevelId (world.Name, level.level.GetSceneName ());
					level.locked = Settings.IsLevelLocked (level.LevelId, level.initiallyLocked);
					level.world = world;
				}
			}
		}

		private static string GetLevelId (string worldName, string levelName)
		{
			return levelName;
		}
	}
}
