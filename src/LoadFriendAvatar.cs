/*
 * Exposes a FriendAvatar prefab through a static instance set in Awake.
 */
using UnityEngine;

public class LoadFriendAvatar : MonoBehaviour
{
    public static LoadFriendAvatar Instance;

    public FriendAvatar freindAvaterPrefab;

    void Awake()
    {
        Instance = this;
    }
}
