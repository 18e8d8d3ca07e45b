/*
 * Writes the build label and the loaded scene name into the GUIText on start, for example
 * "editor-build(SceneName)".
 */
using UnityEngine;

public class HUDBuildInfo : MonoBehaviour
{
	
	void Start ()
	{
		guiText.text = GetBuildNumber() + "(" + Application.loadedLevelName + ")";
		
	}
	
	void Update ()
	{
		
	}
	
	/// <summary>
	/// iOS and Android read the bundle version through a native binding, the two editors get a
	/// fixed label, and every other platform gets "unknown-build".
	/// </summary>
	static string GetBuildNumber()
	{
		if ( ( Application.platform == RuntimePlatform.IPhonePlayer )
		|| ( Application.platform == RuntimePlatform.Android )
		) {
			return NSMainBundleBinding.getBundleVersion();
		}
		
		if ( ( Application.platform == RuntimePlatform.OSXEditor )
		|| ( Application.platform == RuntimePlatform.WindowsEditor )) {
			return "editor-build";
		}
		
		return "unknown-build";
	}
}
