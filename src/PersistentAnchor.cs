using UnityEngine;

public static class PersistentAnchor
{
	static GameObject anchor;

	//the one anchor object that lives as long as the game
	public static GameObject Get()
	{
		if (anchor == null)
		{
			anchor = new GameObject("PersistentAnchor");
			Object.DontDestroyOnLoad(anchor);
		}
		return anchor;
	}
}
