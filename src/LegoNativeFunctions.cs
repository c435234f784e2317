using System;

#if UNITY_IPHONE && UNITY_EDITOR == false
using System.Runtime.InteropServices;
#endif

public static partial class LegoNativeFunctions
{
	// Returns locale code based on user preference
	public static string GetIOSLocale()
	{
		#if UNITY_IPHONE && UNITY_EDITOR == false
			IntPtr lLocalePtr = _LegoGetLocale();
			string s = Marshal.PtrToStringAnsi(lLocalePtr);
			//Release memory from locale
			Marshal.FreeHGlobal(lLocalePtr);
			return s;
		#else
			return string.Empty;
		#endif
	}
	
	public static bool SaveToGalleryIOS(string aPath)
	{
		#if UNITY_IPHONE && UNITY_EDITOR == false
			return _LegoSaveToGalleryIOS(aPath,  aPath.Length) == 1;
		#else
			return false;
		#endif
	}
}
