using Sirenix.OdinInspector;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// Script to go on game object that represents a jar.
	/// It causes it to rotate between specified angles with specified sound effects at the 
	/// end of a pause between the rotations.
	/// </summary>
	public class JarRotation : MonoBehaviour
	{
		[System.Serializable]public class RotationStep
		{
			public float StartingAngle;
			public float EndingAngle;
			[MinValue(0)] public float MovementDuration;
			[MinValue(0)] public float PauseDuration;
			public AudioClip SoundEffectAtEndOfPause;
			[ReadOnly][HideInEditorMode] public float StartingTime;
		}

		public RotationStep[] RotationSteps;

		private float duration;
		private float time;
		private int lastPlayedSoundStep = -1;

		void Awake()
		{
			duration = 0;
			for (int i = 0; i < RotationSteps.Length; i++)
			{
				RotationSteps [i].StartingTime = duration;
				duration += RotationSteps [i].MovementDuration + RotationSteps [i].PauseDuration;
			}
		}

		// Update is called once per frame
		void Update()
		{
			time += Time.deltaTime;

			if (time > duration)
				time = 0;

			for (int i = 0; i < RotationSteps.Length; i++)
			{
				if (time > RotationSteps [i].StartingTime 
					&& time < RotationSteps [i].StartingTime + RotationSteps [i].MovementDuration + RotationSteps [i].PauseDuration)
				{
					if (lastPlayedSoundStep != i)
					{
						Genie.Instance.PlayAudio (RotationSteps [i].SoundEffectAtEndOfPause);
						lastPlayedSoundStep = i;
						transform.rotation = Quaternion.Euler (0, 0, RotationSteps [i].StartingAngle);
					}

					if (time < RotationSteps[i].StartingTime + RotationSteps[i].MovementDuration)
					{
						float t = (time - RotationSteps [i].StartingTime) / RotationSteps [i].MovementDuration;
						float angle = Mathf.Lerp (RotationSteps [i].StartingAngle, 
							RotationSteps [i].EndingAngle, t);

						transform.rotation = Quaternion.Euler (0, 0, angle);
					}
					else
					{
						transform.rotation = Quaternion.Euler (0, 0, RotationSteps [i].EndingAngle);
					}

					break;
				}
			}
		}
	}
}
