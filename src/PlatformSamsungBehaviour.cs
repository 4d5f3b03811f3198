/*
 * Declares an empty subclass of NorvitiaPlatformMonobehaviour that adds no members.
 */
using UnityEngine;

public class PlatformSamsungBehaviour : NorvitiaPlatformMonobehaviour {
}
