/*
 * Quits the built player; inside the Unity editor, Application.Quit is ignored.
 */
using UnityEngine;

public static class UnityUtils
{
	public static void ExitApplication()
	{
		Application.Quit();
	}
}
