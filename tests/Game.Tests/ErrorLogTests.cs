using UnityEngine;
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
}
