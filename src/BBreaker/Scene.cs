namespace BBreaker
{
	/// <summary>
	/// Build indices of the game's scenes.
	/// </summary>
	public enum Scene
	{
		Intro = 0,
		Main = 1,
	}
}
