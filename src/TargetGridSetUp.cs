/*
 * Requires a GridLayoutGroup on its object; its OnEnable has no body.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class TargetGridSetUp : MonoBehaviour
{
    void OnEnable()
    {
    }
}
