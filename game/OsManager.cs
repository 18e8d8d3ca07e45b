/*
 * Offers a static OpenAppstore hook that takes a numeric app id.
 */
using UnityEngine;

class OsManager
{

	internal static void OpenAppstore(int appid)
	{
	}

}
