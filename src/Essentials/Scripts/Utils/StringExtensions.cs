/*
 * Prefix and suffix tests that compare char by char with ordinal rules, skipping culture rules and
 * staying case-sensitive.
 */
using System;

public static class StringExtensions
{
	public static bool StartsWithFast(this string text, string value)
	{
		return text.StartsWith(value, StringComparison.Ordinal);
	}

	public static bool EndsWithFast(this string text, string value)
	{
		return text.EndsWith(value, StringComparison.Ordinal);
	}
}
