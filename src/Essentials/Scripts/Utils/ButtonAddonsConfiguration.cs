/*
 * Holds a replaceable function that returns a sounds volume; it stays null until something assigns
 * it.
 */
using System;

public static class ButtonAddonsConfiguration
{
	public static Func<float> GetSoundsVolume { get; set; }
}
