// Example host: the touch screen and keyboard, as lines: tap <object>[#n] [<message>], type <object> <text>, drag <object> <dx> <dy>, hold <object>, show <object>, list.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Taps
{
	// Applies one line; false when it is not a tap.
	public static bool Run(string line)
	{
		var w = line.Trim().Split(' ', 3);
		if (w[0] == "list")
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().GetMethods(all).Any(m => m.Name == "OnClick")))
				Console.WriteLine(b.name + " (" + b.GetType().Name + ")");
			return true;
		}
		if (w.Length < 2 || (w[0] != "tap" && w[0] != "type" && w[0] != "drag" && w[0] != "hold" && w[0] != "show"))
			return false;
		// <name>#<n>: the n-th (from 0) active object of that name, where a list holds several.
		var at = w[1].Split('#');
		var go = at.Length > 1 ? UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name == at[0]).ElementAtOrDefault(int.Parse(at[1])) : GameObject.Find(w[1]);
		if (go == null)
			Console.WriteLine("no active object " + w[1]);
		else if (w[0] == "drag")
		{
			// A finger pressed low on the screen's middle and moved by (dx, dy), held there (the battle field's OnPress, OnDrag).
			var d = (w.Length > 2 ? w[2] : "0 0").Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(Screen.width / 2, Screen.height / 5) };
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			UICamera.currentTouch.pos += new Vector2(d[0], d[1]);
			go.SendMessage("OnDrag", new Vector2(d[0], d[1]), SendMessageOptions.DontRequireReceiver);
		}
		else if (w[0] == "hold")
			// A finger pressed on the object and kept there (a UIButtonPressAndHold sends its message after its hold time).
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		else if (w[0] == "show")
			// What the object shows: its sliders' values and its labels' texts, its own and those beneath it.
			foreach (var c in go.GetComponentsInChildren<MonoBehaviour>().Where(c => c is UIProgressBar || c is UILabel))
				Console.WriteLine(c.name + ": " + (c is UIProgressBar bar ? bar.value.ToString(CultureInfo.InvariantCulture) : ((UILabel)c).text));
		else if (w[0] == "tap")
			// As a wired button delivers it: OnClick (UIButton runs its onClick delegates), or the named message.
			go.SendMessage(w.Length > 2 ? w[2] : "OnClick", SendMessageOptions.DontRequireReceiver);
		else
		{
			// The on-screen keyboard: the text goes into the object's input field.
			var input = go.GetComponentInChildren<UIInput>();
			if (input == null)
				Console.WriteLine("no input in " + w[1]);
			else
				input.value = w.Length > 2 ? w[2] : "";
		}
		return true;
	}
}
