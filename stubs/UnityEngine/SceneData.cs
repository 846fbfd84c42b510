// Stand-in for a loaded Unity scene: its name and whether its objects take part in the player loop.
namespace UnityEngine
{
	internal sealed class SceneData
	{
		public readonly string name;
		public bool live;

		public SceneData(string name, bool live)
		{
			this.name = name;
			this.live = live;
		}
	}
}
