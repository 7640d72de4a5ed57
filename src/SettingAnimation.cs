/*
 * On every enable, stretches the object vertically from flat to full size in half a second.
 */
using UnityEngine;

public class SettingAnimation : MonoBehaviour {
	void OnEnable(){
		transform.localScale = new Vector3(1.0F, 0.0F, 1.0F);
		iTween.ScaleTo(gameObject, iTween.Hash ("scale", Vector3.one, "time", 0.5F, "easeType", "easeInOutExpo"));
	}
}
