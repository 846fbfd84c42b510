/*
 * Writes a GameState in the byte layout GameStateDeserializerV1 reads: a version header, then
 * length-prefixed tiles, player times and checkpoints, two fixed three-slot blocks from
 * GetRunTimes, and a length-prefixed stumble list. All times go through FloatPacker and are
 * clamped to 0–255 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class GameStateSerializerV1 : IGameStateSerializer
{
	/// <summary>
	/// Always 1.3, the newest minor the deserializer accepts, so every section is present.
	/// </summary>
	private readonly byte[] VERSION = new byte[] { 1, 3 };

	public GameStateSerializerV1()
	{
	}

	public byte[] Serialize(GameState gameState)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				WriteGameState(gameState, writer);
				// The position equals the bytes written; the stream is rewound and copied into an
				// array of exactly that size.
				long length = stream.Position;
				stream.Seek(0, SeekOrigin.Begin);
				byte[] bytes = new byte[length];
				stream.Read(bytes, 0, (int) length);
				return bytes;
			}
		}
	}

	private void WriteGameState(GameState gameState, BinaryWriter writer) {
		// version
		writer.Write(VERSION, 0, VERSION.Length);

		// tile list
		int[] tileList = gameState.GetTileList();
		writer.Write((uint) tileList.Length);
		for (int i = 0; i < tileList.Length; i++) {
			// The cast keeps the low 16 bits, so tile values must lie in 0 to 65535 to read back
			// unchanged.
			writer.Write((ushort) tileList[i]);
		}

		// player times
		float[] playerData = gameState.GetPlayerData();
		writer.Write((uint) playerData.Length);
		for (int i = 0; i < playerData.Length; i++) {
			writer.Write(FloatPacker.PackTime(playerData[i]));
		}

		// checkpoints
		List<float> allCheckpoints = gameState.GetAllCheckpointTimes();
		writer.Write((uint) allCheckpoints.Count);
		for (int i = 0; i < allCheckpoints.Count; i++) {
			writer.Write(FloatPacker.PackTime(allCheckpoints[i]));
		}

		// player stumble times
		List<float> runTimesPlayerOne = gameState.GetRunTimes(Player.One);
		// Up to three run times per player are written and any extras are dropped; missing slots
		// get 0, which the reader skips.
		for (int i = 0; i < 3; i++) {
			if (i < runTimesPlayerOne.Count) {
				writer.Write(FloatPacker.PackTime(runTimesPlayerOne[i]));
			} else {
				writer.Write((ushort) 0);
			}
		}
		List<float> runTimesPlayerTwo = gameState.GetRunTimes(Player.Two);
		for (int i = 0; i < 3; i++) {
			if (i < runTimesPlayerTwo.Count) {
				writer.Write(FloatPacker.PackTime(runTimesPlayerTwo[i]));
			} else {
				writer.Write((ushort) 0);
			}
		}

		// stumble list
		float[] stumbleList = gameState.GetPlayerStumbleData();
		// A null stumble list is written as count 0 and reads back as an empty array.
		if (stumbleList == null) {
			writer.Write((uint) 0);
		} else {
			writer.Write((uint) stumbleList.Length);
			for (int i = 0; i < stumbleList.Length; i++) {
				writer.Write(FloatPacker.PackTime(stumbleList[i]));
			}
		}
	}
}
