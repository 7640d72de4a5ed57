using System;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Keeps the player's Facebook picture and shares level results.
/// </summary>
public class FacebookLogin : MonoBehaviour
{
	public static FacebookLogin Instance;
	public Sprite fb_image;

	void Awake()
	{
		Instance = this;
	}

	public void ProfilePhotoCallback(IGraphResult result)
	{
		// A failed or empty answer keeps the previous picture.
		if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
		{
			fb_image = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	public void Share(string score, int level)
	{
		FB.ShareLink(null, "Level " + level, "I scored " + score + " on level " + level + "!");
	}
}
