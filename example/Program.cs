// The host example: starts the game on Splash and plays the player's part from typed lines.
// Options: --fb ID:NAME[:FRIEND,FRIEND...] (a Facebook account, repeatable), --remote FILE (key=value lines),
// --pref KEY=NUMBER (a PlayerPrefs value that the device held before the start, repeatable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Parse;
using UnityEngine;

public static class Program
{
	const string Help = "Type.Method [args] | set Type.field value | get Type.field | show NAME on|off | wait SECONDS | back | net on|off | login ID|cancel"
		+ " | dialog BUTTON | ad AMOUNT|none|fail|skip | gpg refuse|accept | remote [FILE] | scene | prefs | rows | sent | quit";

	public static void Main(string[] args)
	{
		string remoteFile = null;
		var prefs = new List<string[]>();
		// Options are read as name/value pairs from the first word on, so one extra word shifts
		// every later pair out of place.
		for (int i = 0; i + 1 < args.Length; i += 2)
			if (args[i] == "--pref")
				prefs.Add(args[i + 1].Split('=', 2));
		// The prefs are written in Start's callback, after the resets and before Splash is built.
		// GameData.Awake then reads them as values left by an earlier run.
		Scenes.Start(() => prefs.ForEach(p => PlayerPrefs.SetInt(p[0], int.Parse(p[1]))));
		// Accounts are added only after Start, because Start resets FacebookStub and would drop
		// them.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--remote")
				remoteFile = args[i + 1];
			else if (args[i] == "--fb")
			{
				string[] parts = args[i + 1].Split(':');
				// "7:Ann:8,9" gives id 7, name Ann and friends 8 and 9. With no third part the
				// account has no friends.
				FacebookStub.AddAccount(parts[0], parts[1], parts.Length > 2 ? parts[2].Split(',') : new string[0]);
			}
		}
		Console.WriteLine(Help);
		string line;
		// Input ends at end of stream or at a "quit" line.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Console.WriteLine("> " + line);
			try
			{
				Do(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), remoteFile);
			}
			catch (Exception e)
			{
				// Reflection wraps an exception thrown by the called method, so the inner message
				// is the one that tells what failed.
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
			// After every line, frames run until coroutines and scene loads settle, whether or not
			// the command failed.
			Scenes.Run();
		}
	}

	static void Do(string[] w, string remoteFile)
	{
		if (w.Length == 0)
			return;
		switch (w[0])
		{
			case "set":
			case "get":
				string[] member = w[1].Split('.');
				// Only public fields are looked up. With no such field, a public static property
				// is read instead, and "set" then only prints it.
				FieldInfo field = TypeNamed(member[0]).GetField(member[1]);
				if (field == null)
				{
					Console.WriteLine("  " + w[1] + " = " + TypeNamed(member[0]).GetProperty(member[1]).GetValue(null));
					break;
				}
				// An instance field belongs to the first live component whose type has that name.
				object target = field.IsStatic ? null : Live(member[0]);
				if (w[0] == "set")
					field.SetValue(target, Convert(w[2], field.FieldType));
				Console.WriteLine("  " + w[1] + " = " + field.GetValue(target));
				break;
			case "show":
				// Inactive objects are searched too. First throws when no object has the name.
				Engine.Roots.SelectMany(All).First(g => g.name == w[1]).SetActive(w[2] == "on");
				break;
			case "wait":
				// The loop runs ceil(seconds / Engine.Step) frames, and none for zero or negative
				// seconds.
				for (int i = 0; i < float.Parse(w[1]) / Engine.Step; i++)
					Engine.Frame();
				break;
			case "back":
				Engine.Press(KeyCode.Escape);
				break;
			case "net":
				Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "login":
				FacebookStub.NextLogin = w[1] == "cancel" ? null : w[1];
				break;
			case "dialog":
				if (!TheNextFlow.UnityPlugins.MobileNativePopups.Press(string.Join(" ", w.Skip(1))))
					Console.WriteLine("no such button open");
				break;
			case "ad":
				// "fail" and "skip" leave an ad available. Only "none" removes it. A number also
				// sets the reward, and any other word keeps the old reward.
				IronSource.Fail = w[1] == "fail";
				IronSource.Skip = w[1] == "skip";
				IronSource.SetAvailable(w[1] != "none");
				if (int.TryParse(w[1], out int amount))
					IronSource.RewardAmount = amount;
				break;
			case "gpg":
				GooglePlayGames.PlayGamesPlatform.Refuse = w[1] == "refuse";
				break;
			case "remote":
				// The key is the text before the first '=' and the value the text after it. Lines
				// without '=' are skipped. A repeated key throws.
				RemoteSettings.Deliver(File.ReadLines(w.Length > 1 ? w[1] : remoteFile).Where(l => l.Contains('='))
					.ToDictionary(l => l.Split('=')[0].Trim(), l => l.Split('=', 2)[1].Trim()));
				break;
			case "scene":
				Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				foreach (GameObject root in Engine.Roots)
					Print(root, "  ");
				break;
			case "prefs":
				foreach (KeyValuePair<string, object> pref in PlayerPrefs.Entries)
					Console.WriteLine("  " + pref.Key + " = " + pref.Value);
				break;
			case "rows":
				foreach (ParseObject row in ParseStore.Rows)
					Console.WriteLine("  " + row.ClassName + " " + row.ObjectId + " " + string.Join(" ", row.Keys.Select(k => k + "=" + Show(row[k]))));
				break;
			case "sent":
				Console.WriteLine("  play games scores: " + string.Join(", ", GooglePlayGames.PlayGamesPlatform.Scores));
				Console.WriteLine("  play games achievements: " + string.Join(", ", GooglePlayGames.PlayGamesPlatform.Progress));
				Console.WriteLine("  facebook shares: " + string.Join(", ", FacebookStub.Shares.Select(s => s.Title + " / " + s.Description)));
				break;
			default:
				Press(w);
				break;
		}
	}

	/// <summary>Calls a public method of a live component (or a static one) with typed arguments;
	/// a coroutine is started on the component, and a returned list is printed after the frames.</summary>
	static void Press(string[] w)
	{
		string[] name = w[0].Split('.');
		Type type = TypeNamed(name[0]);
		// The overload is chosen by name and argument count only; the first match wins.
		MethodInfo method = type.GetMethods().First(m => m.Name == name[1] && m.GetParameters().Length == w.Length - 1);
		object target = method.IsStatic ? null : Live(name[0]);
		object result = Engine.OnFrameLoop(() => method.Invoke(target, method.GetParameters().Select((p, i) => Convert(w[i + 1], p.ParameterType)).ToArray()));
		if (result is IEnumerator routine)
			((MonoBehaviour)target).StartCoroutine(routine);
		else if (result is IEnumerable list)
		{
			// Frames run before printing, so a list filled by callbacks or coroutines is shown
			// complete.
			Scenes.Run();
			foreach (object item in list)
				Console.WriteLine("  " + string.Join(" ", item.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(item))));
		}
		else if (result != null)
			Console.WriteLine("  " + result);
	}

	static Type TypeNamed(string name)
	{
		// Namespaces are ignored. The first public type with that short name in any loaded
		// assembly is used.
		return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && t.IsPublic)
			?? throw new Exception("unknown command or type " + name + "\n" + Help);
	}

	static object Live(string typeName)
	{
		return Engine.Roots.SelectMany(All).SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == typeName)
			?? throw new Exception("no live " + typeName);
	}

	static object Convert(string text, Type type)
	{
		// Enums are parsed by member name. Everything else goes through ChangeType, which uses the
		// current culture.
		return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type);
	}

	static IEnumerable<GameObject> All(GameObject go)
	{
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++)
			foreach (GameObject child in All(go.transform.GetChild(i).gameObject))
				yield return child;
	}

	static string Show(object value)
	{
		if (value is ParseObject pointer)
			return pointer.ObjectId;
		if (value is IDictionary<string, string> dict)
			return "{" + string.Join(",", dict.Select(p => p.Key + ":" + p.Value)) + "}";
		return value.ToString();
	}

	static void Print(GameObject go, string indent)
	{
		string parts = string.Join(" ", go.GetComponents<Component>().Where(c => !(c is Transform)).Select(Describe));
		// Position is printed only off the x/y origin, and scale only when y is not 1.
		Console.WriteLine(indent + go.name + (go.activeSelf ? "" : " (inactive)") + " " + parts + (go.transform.position.x != 0 || go.transform.position.y != 0 ? " at " + go.transform.position : "")
			+ (go.transform.localScale.y != 1 ? " scale " + go.transform.localScale : ""));
		for (int i = 0; i < go.transform.childCount; i++)
			Print(go.transform.GetChild(i).gameObject, indent + "  ");
	}

	static string Describe(Component c)
	{
		if (c is UnityEngine.UI.Text text)
			return "[Text \"" + text.text + "\"]";
		if (c is UnityEngine.UI.Image image)
			return "[Image " + (image.sprite == null ? "none" : image.sprite.name) + "]";
		if (c is GAF.Core.GAFBakedMovieClip clip)
			return "[GAF " + clip.sequence + (clip.isPlaying() ? " playing " : " stopped ") + clip.wrapMode + "]";
		return "[" + c.GetType().Name + (c is Behaviour b && !b.enabled ? " disabled" : "") + "]";
	}
}
