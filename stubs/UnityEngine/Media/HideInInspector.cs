// Stand-in for the Unity engine: HideInInspectorAttribute (an editor hint; nothing reads it here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
