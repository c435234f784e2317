/*
 * Tests boot: an ApplicationManager queues two screens and a Starter is added, and after stepping,
 * the first screen is shown and dequeued while the second stays queued. A Launcher loads its
 * registered scene and unloads the current one.
 */
using FrimaEngine;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootShowsTheFirstQueuedScreenOnceTheManagersRun()
	{
		ApplicationManager lApplication = new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
		lApplication.m_SceneToLoad.Add(GameEnums.SCREEN.TITLE_SCREEN.ToRData());
		lApplication.m_SceneToLoad.Add(GameEnums.SCREEN.SETTING.ToRData());
		new GameObject("Starter").AddComponent<Starter>();

		// Three frames must be enough for launcher init, starter completion and showing the
		// screen.
		EngineHost.Step(3);

		Assert.True(ManagerLauncher.Instance.IsInit);
		Assert.True(ApplicationManager.StarterDone);
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.TITLE_SCREEN.ToRData()));
		Assert.Equal(new[] { GameEnums.SCREEN.SETTING.ToRData() }, lApplication.m_SceneToLoad);
		Assert.Same(lApplication, ApplicationManager.Instance);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LauncherLoadsItsSceneAndDropsTheCurrentOne()
	{
		GameObject lOld = new GameObject("OldSceneObject");
		EngineHost.AddScene("Proto", () => new GameObject("ProtoContent"));
		new GameObject("Launcher").AddComponent<Launcher>();

		EngineHost.Step(2);

		Assert.Equal("Proto", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("ProtoContent"));
		// Unity's overloaded == treats destroyed objects as null, so this confirms the old scene's
		// object was unloaded.
		Assert.True(lOld == null);
	}
}
