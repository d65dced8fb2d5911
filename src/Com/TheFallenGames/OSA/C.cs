namespace Com.TheFallenGames.OSA
{
	/// <summary>
	/// OSA constants
	/// </summary>
	public static class C
	{
		/// <summary>
		/// The current version
		/// </summary>
		public const string OSA_VERSION_STRING = "4.1";
	}
}
