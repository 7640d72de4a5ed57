// Stand-in for iTween: ScaleTo eases transform.localScale to a target over game time (easeInOutExpo).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		// Any ease type but easeInOutExpo throws in this stub, unlike iTween, which supports many
		// ease types.
		if ((string)args["easeType"] != "easeInOutExpo") throw new NotSupportedException("easeType " + args["easeType"]);
		Destroy(target.GetComponent<iTween>());
		iTween tw = target.AddComponent<iTween>();
		tw.StartCoroutine(tw.Scale(target.transform, (Vector3)args["scale"], Convert.ToSingle(args["time"] ?? 1f)));
	}

	IEnumerator Scale(Transform tr, Vector3 to, float time)
	{
		Vector3 from = tr.localScale;
		for (float t = 0; t + 1e-4f < time; )
		{
			yield return null;
			t += Time.deltaTime;
			float p = Math.Min(1f, t / time);
			tr.localScale = from + (to - from) * (p < 0.5f ? MathF.Pow(2, 20 * p - 10) / 2 : 1 - MathF.Pow(2, 10 - 20 * p) / 2);
		}
		tr.localScale = to;
		Destroy(this);
	}
}
