namespace DORRATO.Internal
{
	/// <summary>
	/// Told by ObjectPoolManager when a pooled object is handed out and when it comes back.
	/// </summary>
	public interface IReusableObject
	{
		void OnActiveReusable();
		void OnInactiveReusable();
	}
}
