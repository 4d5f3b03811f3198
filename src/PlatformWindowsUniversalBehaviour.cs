/*
 * Declares an empty subclass of NorvitiaPlatformMonobehaviour that adds no members.
 */
using UnityEngine;
using NorvitiaGameSocial;

public class PlatformWindowsUniversalBehaviour : NorvitiaPlatformMonobehaviour {
}
