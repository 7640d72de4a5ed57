/// <summary>
/// On Start, stores every direct child's local x and y position in PlayerPrefs under keys built
/// from the child's index.
/// </summary>
public class GetTotalLevelPos : UnityEngine.MonoBehaviour {
    private void Start() {
        for (int i = 0; i < transform.childCount; i++) {
            // For example, the third child (i = 2) writes the keys Level_X_2 and Level_Y_2.
            UnityEngine.PlayerPrefs.SetFloat("Level_X_" + i.ToString(), transform.GetChild(i).localPosition.x);
            UnityEngine.PlayerPrefs.SetFloat("Level_Y_" + i.ToString(), transform.GetChild(i).localPosition.y);
        }
    }
}
