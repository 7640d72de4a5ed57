/*
 * Starts the scene transition on touch; Escape opens the quit popup, or closes an open one, except
 * while a rewarded video or the loading image is showing.
 */
using UnityEngine;

public class SplashScene : MonoBehaviour {
	public PopupOpener quitPopup;
	public GameObject loadingImage;

	public void TouchStartClick () {
		GetComponent<SceneTransition> ().PerformTransition ();
	}
	
	// Update is called once per frame
	void Update () { 
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(RewardedVideoScript.instance !=null)
			{
				return;
			}
			else if(loadingImage.activeSelf)
			{
				return;
			}
			else if(GameObject.Find ("QuitPopup(Clone)")==null)
			{
				quitPopup.OpenPopup();
			}
			else{
				GameObject.Find ("Canvas/QuitPopup(Clone)").GetComponent <Popup>().Close();
			}

			
		}
	
	}
}
