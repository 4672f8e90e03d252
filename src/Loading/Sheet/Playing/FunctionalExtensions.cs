/*
 * Stops at the first item the predicate accepts; an empty sequence gives false.
 */
using System;
using System.Collections.Generic;

namespace Functional {
	public static class FunctionalExtensions {
		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			foreach (var item in source) {
				if (predicate(item)) return true;
			}
			return false;
		}
	}
}
