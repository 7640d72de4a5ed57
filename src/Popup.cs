using UnityEngine;

public class Popup : MonoBehaviour
{
	public void Close()
	{
		// This destroys the whole popup object, not just this component.
		Destroy(gameObject);
	}
}
