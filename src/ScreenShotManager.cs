using UnityEngine;
using System.IO;
using FrimaEngine;

/// <summary>
/// Saves a capture of the screen in the save folder, then hands it to the device gallery (iOS only;
/// elsewhere the gallery call answers false and the file stays in the save folder).
/// </summary>
public class ScreenShotManager : MonoSingleton<ScreenShotManager>
{
	public void TakeScreenShotAndSaveIt()
	{
		string lPath = Path.Combine(Application.persistentDataPath, "ScreenShot_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
		Application.CaptureScreenshot(lPath);
		LegoNativeFunctions.SaveToGalleryIOS(lPath);
	}
}
