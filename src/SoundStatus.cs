/*
 * On enable, turns the AudioSource on only if the sound_on preference is nonzero; an unset key
 * counts as zero.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundStatus : MonoBehaviour {
	void OnEnable () {
		if(PlayerPrefs.GetInt("sound_on") != 0){
			gameObject.GetComponent<AudioSource> ().enabled=true;
		}
		else{
			gameObject.GetComponent<AudioSource> ().enabled=false;
		}
	}
}
