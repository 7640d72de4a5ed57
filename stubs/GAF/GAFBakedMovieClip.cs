// Stand-in for GAF baked movie clips: a sequence plays for the frame count the host gave it, one frame per Update.
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Core
{
	public enum GAFWrapMode { Once, Loop }
}

namespace GAF.Core
{
	using GAFInternal.Core;

	public class GAFBakedMovieClip : MonoBehaviour
	{
		public Dictionary<string, int> lengths = new();
		public GAFWrapMode wrapMode;
		public string sequence { get; private set; }
		int frame;
		bool playing;

		public void setSequence(string name, bool play)
		{
			if (!lengths.ContainsKey(name)) { Debug.Log("GAF: no sequence " + name); return; }
			sequence = name; frame = 0; playing = play;
		}

		public bool isPlaying() => playing;
		public void setAnimationWrapMode(GAFWrapMode mode) => wrapMode = mode;

		void Update()
		{
			if (!playing || ++frame < lengths[sequence]) return;
			if (wrapMode == GAFWrapMode.Loop) frame = 0;
			else { frame--; playing = false; }
		}
	}
}
