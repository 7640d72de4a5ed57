// Stand-in for Mobile Native Popups: an alert is printed and stays open until the host presses one of its buttons.
using System;

namespace TheNextFlow.UnityPlugins
{
	public static class MobileNativePopups
	{
		public static string Title, Message;
		public static string[] Buttons;
		static Action[] actions;

		public static void OpenAlertDialog(string title, string message, string accept, Action onAccept) =>
			Open(title, message, new[] { accept }, new[] { onAccept });

		public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel) =>
			Open(title, message, new[] { accept, cancel }, new[] { onAccept, onCancel });

		static void Open(string title, string message, string[] buttons, Action[] acts)
		{
			Title = title; Message = message; Buttons = buttons; actions = acts;
			// Printed to the console, where the plug-in opens a native dialog.
			Console.WriteLine(title + ": " + message + " [" + string.Join("] [", buttons) + "]");
		}

		public static bool Press(string button)
		{
			int i = Buttons == null ? -1 : Array.IndexOf(Buttons, button);
			if (i < 0) return false;
			Action act = actions[i];
			Reset();
			act?.Invoke();
			return true;
		}

		public static void Reset() { Title = Message = null; Buttons = null; actions = null; }
	}
}
