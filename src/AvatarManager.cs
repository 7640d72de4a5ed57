using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's avatar on the map (the AvatarManagerMap prefab).
/// </summary>
public class AvatarManager : MonoBehaviour
{
	public Image icon;
}
