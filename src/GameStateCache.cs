/*
 * Stores serialized game states as one file per game under persistentDataPath/CachedGames, named
 * by the game's Uuid, with a fixed LOCAL name for the local game. Writes get a serializer from
 * GameStateSerializer, and reads choose a deserializer from the file's first two bytes. A missing
 * file reads as null, and deleting one does nothing.
 */
using UnityEngine;
using System;
using System.IO;

public static class GameStateCache
{
	const string LOCAL_UUID = "LOCAL";

	/// <summary>
	/// Runs once before first use, so every path below can rely on the folder existing.
	/// </summary>
	static GameStateCache() {
		// create folder on first use
		if (!Directory.Exists(GetDirectoryPath())) {
			Directory.CreateDirectory(GetDirectoryPath());
		}
	}

	public static void Write(BSGame game, GameState gameState) {
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] bytes = serializer.Serialize(gameState);
		Write(game.Uuid, bytes);
	}

	public static void Delete(BSGame game) {
		Delete(game.Uuid);
	}

	public static GameState Read(BSGame game) {
		byte[] bytes = Read(game.Uuid);
		// Null also comes back when the file exists but its header is not recognized, since the
		// invalid deserializer returns null.
		if (bytes == null) {
			return null;
		} else {
			IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(bytes);
			return deserializer.Deserialize(bytes);
		}
	}

	public static void WriteLocal(GameState gameState) {
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] bytes = serializer.Serialize(gameState);
		Write(LOCAL_UUID, bytes);
	}

	public static void DeleteLocal() {
		Delete(LOCAL_UUID);
	}

	public static GameState ReadLocal() {
		byte[] bytes = Read(LOCAL_UUID);
		if (bytes == null) {
			return null;
		} else {
			IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(bytes);
			return deserializer.Deserialize(bytes);
		}
	}

	private static string GetDirectoryPath() {
		return Application.persistentDataPath + "/CachedGames";
	}

	private static string GetFilePath(string gameUuid) {
		return Application.persistentDataPath + "/CachedGames/" + gameUuid;
	}

	private static void Write(String gameUuid, byte[] bytes) {
		string path = GetFilePath(gameUuid);
		// FileMode.Create replaces any earlier file for this game.
		using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write)) {
			file.Write(bytes, 0, bytes.Length);
		}
	}

	private static void Delete(string gameUuid) {
		string path = GetFilePath(gameUuid);
		if (!File.Exists(path)) {
			return;
		}
		File.Delete(path);
	}

	private static byte[] Read(String gameUuid) {
		string path = GetFilePath(gameUuid);
		if (!File.Exists(path)) {
			return null;
		}

		byte[] bytes = null;
		using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read)) {
			// Reads until a call returns 0, advancing currPos by each partial read; the buffer is
			// sized from the file length taken when the file is opened.
			int currPos = 0, read = 0, len = (int) file.Length;
			bytes = new byte[len];
			do {
				read = file.Read(bytes, currPos, len - currPos);
				currPos += read;
			} while (read != 0);
		}
		return bytes;
	}
}
