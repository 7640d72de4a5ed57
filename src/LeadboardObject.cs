/*
 * Holds references to the UI parts of one leaderboard row; assigning PlayerData copies the
 * record's image, position, name and score into them and shows the crown for position 1.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Represents position item in Leadboard
/// </summary>
public class LeadboardObject : MonoBehaviour {

	//--------------PUBLIC FIELDS:--------------//
	public Image icon;

	public Text place;
	public Text playerName;
	public Text score;

	public GameObject crown;

	//--------------PRIVATE FIELDS:--------------//
	Score playerData;

	//--------------PROPERTIES:--------------//
	public Score PlayerData
	{
		get	{ return playerData; }

		set
		{
			this.playerData = value;

			SetupIcon();
		}
	}
	
	//--------------PRIVATE METHODS:--------------//

	void SetupIcon()
	{
		icon.sprite = PlayerData.userImage;

		place.text = "" + PlayerData.position;
		playerName.text = PlayerData.playername;
		score.text = "" + PlayerData.score;

		// The crown is only switched on here, never off, so a row reassigned from position 1 to
		// another keeps it.
		if( PlayerData.position == 1 )
		{
			crown.SetActive(true);
		}
	}
}
