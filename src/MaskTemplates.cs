/*
 * Pattern for machine names: a letter or underscore, then word characters.
 */
using UnityEngine;

public static class MaskTemplates {
	public static string MachineName { get { return @"^[\p{Lu}\p{Ll}\p{Lt}\p{Lm}\p{Lo}_]\w*$"; } } //C-like syntax identifier
}
