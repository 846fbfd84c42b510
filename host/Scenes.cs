// The scene builders the game loads by name: the boot scene and "Game".
using UnityEngine;

public static class Scenes
{
	public const string First = "Boot";

	public static void Register()
	{
		Runtime.RegisterScene(First, BuildBoot);
		Runtime.RegisterScene("Game", GameScene.Build);
	}

	/// The boot scene: the loading screen object, which loads "Game" additively.
	static void BuildBoot()
	{
		var go = new GameObject("InitialLoadScene");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<InitialLoadScene>();
	}
}
