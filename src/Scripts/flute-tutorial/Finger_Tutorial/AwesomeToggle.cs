/*
 * A Toggle subclass with no members of its own.
 */
using UnityEngine.UI;

public class AwesomeToggle : Toggle
{
}
