/*
 * Carries no data; the type alone signals that the screen was tapped.
 */
using UnityEngine;

namespace GenieInBottle.Messages
{
	public class ScreenTappedMessage
	{

		public ScreenTappedMessage ()
		{
		}
	}
}
