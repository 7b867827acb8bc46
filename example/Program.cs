// The start: registers the scenes and prefabs, loads "Parent", then reads commands, one a line,
// until the end of its input, as the engine would pass frames, touches and button presses in.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Application.LoadLevel("Parent");
		string line;
		while ((line = Console.ReadLine()) != null) Run(line);
	}

	/// <summary>
	/// frames N | down X Y | move X Y | up X Y | press [K] Type.Method | type [K] Type.field TEXT | show [TEXT]
	/// </summary>
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		try
		{
			switch (words[0])
			{
			case "frames":
				for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame();
				break;
			case "down":
			case "move":
			case "up":
				Input.Touch(Screen(float.Parse(words[1]), float.Parse(words[2])), words[0] == "down", words[0] == "up");
				Engine.Frame();
				break;
			case "press":
			{
				(MonoBehaviour script, string member, _) = Target(words);
				MethodInfo m = script.GetType().GetMethod(member) ?? throw new MissingMethodException(script.GetType().Name, member);
				m.Invoke(m.IsStatic ? null : script, null);
				break;
			}
			case "type":
			{
				(MonoBehaviour script, string member, int rest) = Target(words);
				var field = (InputField)script.GetType().GetField(member).GetValue(script);
				field.text = string.Join(" ", words.Skip(rest));
				break;
			}
			case "show":
				Show(words.Length > 1 ? words[1] : "");
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine($"{line}: {(e is TargetInvocationException ? e.InnerException : e.Message)}");
		}
	}

	// A world point of GameMainCamera, or screen pixels where no such camera is active.
	static Vector3 Screen(float x, float y)
	{
		GameObject cam = GameObject.Find("GameMainCamera");
		return cam == null ? new Vector3(x, y, 0f) : cam.GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, y, 0f));
	}

	// The K-th (1 by default) active script of the type, the member's name, and where the rest starts.
	static (MonoBehaviour, string, int) Target(string[] words)
	{
		int k = 1, at = 1;
		if (int.TryParse(words[1], out int n)) { k = n; at = 2; }
		string[] parts = words[at].Split('.');
		Type type = typeof(GameController).Assembly.GetType(parts[0]) ?? throw new NullReferenceException("no script " + parts[0]);
		var scripts = UnityEngine.Object.FindObjectsOfType(type).Cast<MonoBehaviour>().Where(s => s.enabled).ToList();
		if (scripts.Count < k) throw new NullReferenceException($"no active {parts[0]} number {k}");
		return (scripts[k - 1], parts[1], at + 1);
	}

	static void Show(string filter)
	{
		foreach (Component c in UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>())
		{
			string text = c is Text t ? $"text {c.name}: {t.text}" : c is SpriteRenderer ? $"sprite {c.name} {c.transform.position}" : null;
			if (text != null && text.Contains(filter)) Console.WriteLine(text);
		}
	}
}
