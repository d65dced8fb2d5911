using DORRATO.Generic;

namespace DORRATO
{
	/// <summary>
	/// Local push notifications switch. It starts from the stored option.
	/// </summary>
	public class NotificationManager : SystemBehaviour<NotificationManager>
	{
		private bool m_isEnable = true;

		public bool IsEnable
		{
			get { return m_isEnable; }
			set
			{
				m_isEnable = value;
				Log.Trace("Notification " + (value ? "enabled." : "disabled."));
			}
		}

		protected override void OnAwakeSingleton()
		{
			base.OnAwakeSingleton();

			m_isEnable = BBreaker.Options.AllowNotification;
		}
	}
}
