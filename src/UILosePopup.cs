using UnityEngine;

/// <summary>
/// Shown when the level is out of moves.
/// </summary>
public class UILosePopup : MonoBehaviour
{
	public static UILosePopup Instance;
	public int continueMoves = 5;

	void Awake()
	{
		Instance = this;
	}

	public void ContinueAdReward()
	{
		Board.Instance.moves += continueMoves;
		GetComponent<Popup>().Close();
	}
}
