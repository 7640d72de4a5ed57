/*
 * Hides every title object, then shows the one indexed by the saved language setting, first saving
 * 0 if unset.
 */
using UnityEngine;

public class TitleChange : MonoBehaviour {
	public GameObject[] titlesObj;
	// Use this for initialization
	void Start () {
		if(!PlayerPrefs.HasKey(Configure.currentLaung))
		{
			PlayerPrefs.SetInt(Configure.currentLaung, 0);
		}
		for(int index = 0; index < titlesObj.Length; index++)
		{
			titlesObj[index].SetActive(false);
		}
		titlesObj [PlayerPrefs.GetInt (Configure.currentLaung)].SetActive (true);
	}
}
