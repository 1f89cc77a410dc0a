using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ErrorLogTests
{
	class Failing : MonoBehaviour
	{
		void Update()
		{
			throw new System.InvalidOperationException("broken on purpose");
		}
	}

	[Fact]
	public void AnUnhandledErrorIsWrittenToTheErrorLog()
	{
		Start.ToMenu();
		GameObject broken = new GameObject("Broken");
		broken.AddComponent<Failing>();
		Start.Frames(1);
		Object.DestroyImmediate(broken);
		Assert.Contains(ErrorLogger.log, line => line.Contains("broken on purpose"));
	}

	// The player's start in a fresh domain of its own (the game's statics hold one start), its docs folder given
	class FirstStart : System.MarshalByRefObject
	{
		public string[] Run(string data, string docs)
		{
			Engine.dataPath = data;
			Engine.docsPath = docs;
			Scenes.Start();
			for(int i = 0; i < 50 && Engine.sceneName != "Menu"; i++)
				Program.Run("frames 1");
			return ErrorLogger.log.ToArray();
		}
	}

	// A start-up error: a corrupt Settings/options.dat read by App.Awake, after the error logger is listening
	[Fact]
	public void ACorruptSettingsFileAtTheStartIsWrittenToTheErrorLog()
	{
		Start.ToMenu();
		string docs = Start.docs + "CorruptStart/";
		Directory.CreateDirectory(docs + "Settings");
		File.WriteAllBytes(docs + "Settings/options.dat", new byte[] { 5, (byte)'6', (byte)'.', (byte)'2', (byte)'.', (byte)'0', 1 });
		System.AppDomain domain = System.AppDomain.CreateDomain("FirstStart", null, System.AppDomain.CurrentDomain.SetupInformation);
		FirstStart start = (FirstStart)domain.CreateInstanceAndUnwrap(typeof(FirstStart).Assembly.FullName, typeof(FirstStart).FullName);
		Assert.Contains(start.Run(Start.root, docs), line => line.StartsWith("An exception occurred loading settings"));
	}
}
