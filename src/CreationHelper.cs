using UnityEngine;

public static class CreationHelper
{
	//a new game object under the anchor, carrying a new T
	public static T SpawnScriptInstance<T>(GameObject anchor) where T : MonoBehaviour, new()
	{
		GameObject gameObject = new GameObject(typeof(T).Name);
		gameObject.transform.parent = anchor.transform;
		return gameObject.AddComponent<T>();
	}
}
