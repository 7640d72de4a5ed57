using UnityEngine;

/// <summary>
/// Opens a copy of the popup prefab under the scene's Canvas.
/// </summary>
public class PopupOpener : MonoBehaviour
{
	public GameObject popupPrefab;

	public void OpenPopup()
	{
		GameObject popup = Instantiate(popupPrefab);
		popup.transform.SetParent(GameObject.Find("Canvas").transform);
	}
}
