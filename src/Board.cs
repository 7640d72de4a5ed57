using UnityEngine;

public class Board : MonoBehaviour
{
	public static Board Instance;
	public int score;
	public int moves;
	public GameObject fbLoading;
	public bool mapBtnClicked;

	void Awake()
	{
		// The last Board to wake becomes Instance; nothing clears it.
		Instance = this;
	}
}
