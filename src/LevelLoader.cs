using UnityEngine;

public class LevelLoader : MonoBehaviour
{
	public static LevelLoader instance;
	public int level = 1;

	void Awake()
	{
		// The last to wake wins. level stays 1 until Scenes sets it.
		instance = this;
	}
}
