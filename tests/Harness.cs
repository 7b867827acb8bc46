using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the example does, with the save and the backend's file in a fresh folder,
/// and runs its commands with their printout captured.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tower-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	int seen;

	protected GameTest()
	{
		Application.persistentDataPath = Dir;
		NCMB.NCMBStore.FilePath = Path.Combine(Dir, "ncmb.json");
		GameData.Instance.LoadData();
		LoginCtrl.LogIn = LoginCtrl.LogInImmediately = false;
		UnityEngine.Random.InitState(1);
		Console.SetOut(output);
		Scenes.Register();
		Application.LoadLevel("Parent");
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(Dir, true);
	}

	/// <summary>Runs the commands and gives what was printed since the last run; no script may throw.</summary>
	protected string Run(params string[] lines)
	{
		foreach (string line in lines) Program.Run(line);
		string printed = output.ToString().Substring(seen);
		seen = output.GetStringBuilder().Length;
		Assert.DoesNotContain("Exception", printed);
		return printed;
	}

	protected static string Shown(string name) => GameObject.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
	protected static T Find<T>() where T : class => UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	protected static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
}
