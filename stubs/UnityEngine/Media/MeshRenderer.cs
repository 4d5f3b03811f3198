// Stand-in for the Unity engine: MeshRenderer (a Renderer that draws a MeshFilter's mesh; nothing is drawn).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
