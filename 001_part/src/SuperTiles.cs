/// <summary>
/// Fixed switches: muting and debug always report false.
/// </summary>
public static class SuperTiles
{	
	public static bool IsMuted()
	{
		return false;
	}

	public static bool IsDebug
	{
		get
		{
			return false;
		}
	}
}
