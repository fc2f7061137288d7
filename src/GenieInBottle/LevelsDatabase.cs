using System;
using Nortavik.IAP.Pro;
using Milavia.Unity;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// A class used for level selection mechanism functioning.
	/// </summary>
	[System.Serializable]
	public class WorldInformation
	{
		public string Name;
		public int numberOfStarsToUnlock;

		[ListDrawerSettings(ShowPaging=false, CustomAddFunction="InitializeLevel")]
		public LevelInformation[] levels;

		private LevelInformation InitializeLevel ()
		{
			return new LevelInformation ()
			{
				world = this
			};
		}
	}

	[System.Serializable]
	public class LevelInformation
	{
		public SceneField level;
		public bool initiallyLocked = true;

		/// <summary>
		/// Price in stars. Not used at the moment.
		/// </summary>
		[MinValue(0)]
		public int unlockPrice;

		/// <summary>
		/// Indicator of level locked state.
		/// </summary>
		[ReadOnly]
		public bool locked;

		/// <summary>
		/// Time in seconds to collect each individual star.
		/// </summary>
		[Duration]
		public int threeStarsTimeLimit;

		/// <summary>
		/// Time in seconds to collect each individual star.
		/// </summary>
		[Duration]
		public int twoStarsTimeLimit;

		/// <summary>
		/// Flag that indicates whether limited or unlimited amount of launches to be available.
		/// </summary>
		[HorizontalGroup("LaunchCount", Width = 0.5f), LabelText("Number of jumps")]
		public JumpCountType jumpCountType;
		[HorizontalGroup("LaunchCount", Width = 0.5f), HideLabel, MinValue(3), HideIf("SetAllowedJumpsCountVisibility", false)] public int allowedJumpCount = 5;

		private bool SetAllowedJumpsCountVisibility()
		{
			return jumpCountType == JumpCountType.Unlimited;
		}

		/// <summary>
		/// Background track to play when level is active
		/// </summary>
		public AudioClip musicTrack;

		/// <summary>
		/// Level id is used to persist information about the level.
		///
		/// Assigned by recalculating level IDs for all WorldInformation data.
		/// </summary>
		[ReadOnly]
		public string LevelId;

		[NonSerialized]
		public WorldInformation world;

		public int CollectedStarCount
		{
			get
			{
				if (level != null)
					return Settings.GetStarsCollectedInLevel (LevelId);
				else
					return 1;
			}

			set
			{
				if (level != null)
					Settings.SetStarsCollectedInLevel (LevelId, value);
			}
		}
	}
}
