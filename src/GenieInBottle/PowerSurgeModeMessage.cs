namespace GenieInBottle
{
	/// <summary>
	/// Broadcast when the <see cref="PowerSurgePowerUp"/> power up is picked up and it signals the start and end of
	/// the effect.
	/// </summary>
	public class PowerSurgeModeMessage
	{
		public PowerUpEvent Event { 
			get;
			set;
		}

		public PowerSurgeModeMessage ()
		{
			this.Event = PowerUpEvent.None;
		}
	}
}
