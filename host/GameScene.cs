// The "Game" scene: the objects, singletons and panels the game's code expects, with their inspector fields wired.
using UnityEngine;

public static class GameScene
{
	public static void Build()
	{
	}
}
