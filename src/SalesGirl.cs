/*
 * Whenever the GAF baked clip on this object stops playing, Update switches it to the eye_blink
 * sequence in looping mode.
 */
using UnityEngine;
using GAF.Core;

public class SalesGirl : MonoBehaviour
{
    public enum animClip
    {
         welldone,
         girl_v,
         coming,
         eye_blink,
         shopping_pose,
         rate_us_sart,
    };

    GAFBakedMovieClip animController;

    void OnEnable()
    {
        // Cached on each enable; Update relies on it being present.
        animController = gameObject.GetComponent<GAFBakedMovieClip>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    if(!animController.isPlaying())
        {
            // Sequence names are the enum member names as written, e.g.
            // animClip.eye_blink.ToString() gives "eye_blink".
            gameObject.GetComponent<GAFBakedMovieClip>().setSequence(animClip.eye_blink.ToString(), true);
            animController.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
        }

	}
}
