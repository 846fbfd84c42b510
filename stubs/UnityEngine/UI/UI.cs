// Stand-in for Unity's UnityEngine.UI namespace: the game only names it in a using directive.
namespace UnityEngine.UI
{
	internal static class UINamespace { }
}
