using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset world, a fresh save folder and no starter run yet.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		EngineHost.Reset();
		ApplicationManager.StarterDone = false;
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>Creates the managers as the boot scene does and steps until they are launched.</summary>
	protected static void LaunchManagers()
	{
		FrimaEngine.ManagerLauncher lLauncher = FrimaEngine.ManagerLauncher.Instance;
		EngineHost.Step();
		Assert.True(lLauncher.IsInit);
	}
}
