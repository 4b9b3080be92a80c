// Stand-in for the Unity engine (not Unity itself): the UI image that the cards colour, and the
// scene-management namespace that one file imports.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic { }
}

namespace UnityEngine.SceneManagement
{
	// Only imported, never used: the namespace needs one type to exist.
	internal static class SceneManagementNamespace { }
}
