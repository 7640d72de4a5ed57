using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Loads the player's Facebook friends: SocialController.Friends and one FriendAvatar each, with
/// the friend's picture.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	public static FacebookManager THIS;
	public List<FriendAvatar> listfrinds = new List<FriendAvatar>();

	void Awake()
	{
		THIS = this;
	}

	public void GetFriendsPicture()
	{
		FB.API("me/friends", HttpMethod.GET, FriendsCallback);
	}

	void FriendsCallback(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
			return;
		var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		// The "data" list replaces Friends. An answer without "data" throws here.
		SocialController.Instance.Friends = (List<object>)dict["data"];
		// Old avatars are destroyed first, so a repeated call does not duplicate them.
		foreach (FriendAvatar old in listfrinds)
			Destroy(old.gameObject);
		listfrinds.Clear();
		foreach (Dictionary<string, object> friend in SocialController.Instance.Friends)
		{
			FriendAvatar avatar = Instantiate(LoadFriendAvatar.Instance.freindAvaterPrefab);
			avatar.transform.SetParent(transform);
			avatar.fId = (string)friend["id"];
			listfrinds.Add(avatar);
			// Each request's callback holds its own avatar, so pictures land on the right friend.
			FB.API("/" + avatar.fId + "/picture", HttpMethod.GET, picture =>
			{
				// On an error the avatar keeps the prefab's sprite.
				if (string.IsNullOrEmpty(picture.Error))
					avatar.image.sprite = Sprite.Create(picture.Texture, new Rect(0, 0, picture.Texture.width, picture.Texture.height), new Vector2(0.5f, 0.5f));
			});
		}
	}
}
