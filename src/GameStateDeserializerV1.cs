/*
 * Turns the byte layout written by GameStateSerializerV1 back into a GameState, while
 * GameStateDeserializerInvalid stands in for unknown headers by returning null. Fields are read in
 * the order they were written, using BinaryReader's little-endian types, and the minor version
 * decides which trailing sections exist.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameStateDeserializerInvalid : IGameStateDeserializer
{
	public GameStateDeserializerInvalid()
	{
	}

	public GameState Deserialize(byte[] bytes)
	{
		return null;
	}
}

public class GameStateDeserializerV1 : IGameStateDeserializer
{
	public GameStateDeserializerV1()
	{
	}

	public GameState Deserialize(byte[] bytes)
	{
		using (MemoryStream stream = new MemoryStream(bytes))
		{
			using (BinaryReader reader = new BinaryReader(stream))
			{
				return ReadGameState(reader);
			}
		}
	}

	private GameState ReadGameState(BinaryReader reader) {
		// version
		byte major = reader.ReadByte();
		// The major byte is not checked here, because GetDeserializer has already chosen this
		// class by it.
		byte minor = reader.ReadByte();

		// tile list
		uint tileLength = reader.ReadUInt32();
		int[] tileList = new int[tileLength];
		for (int i = 0; i < tileLength; i++) {
			// Tile ids are stored as 16-bit values, so each reads back in the range 0 to 65535.
			tileList[i] = reader.ReadUInt16();
			Debug.Log("Reading: " + i + " of " + tileLength);
		}

		// player times
		uint playerDataLength = reader.ReadUInt32();
		float[] playerData = new float[playerDataLength];
		for (int i = 0; i < playerDataLength; i++) {
			playerData[i] = FloatPacker.UnpackTime(reader.ReadUInt16());
		}

		// checkpoints
		uint allCheckpointsLength = reader.ReadUInt32();
		List<float> allCheckpoints = new List<float>();
		for (int i = 0; i < allCheckpointsLength; i++) {
			allCheckpoints.Add(FloatPacker.UnpackTime(reader.ReadUInt16()));
		}

		// player stumble times
		List<float> stumbleDataOne = new List<float>();
		List<float> stumbleDataTwo = new List<float>();
		// Minor-1 files lack these blocks and give empty lists. Each block is exactly three slots,
		// and a zero slot means no entry, so a time that packed to 0 is dropped.
		if (minor >= 2) {
			for (int i = 0; i < 3; i++) {
				ushort t = reader.ReadUInt16();
				if (t != 0) {
					stumbleDataOne.Add(FloatPacker.UnpackTime(t));
				}
			}
			for (int i = 0; i < 3; i++) {
				ushort t = reader.ReadUInt16();
				if (t != 0) {
					stumbleDataTwo.Add(FloatPacker.UnpackTime(t));
				}
			}
		}

		// stumble list
		float[] stumbleList = new float[0];
		// Before minor 3 the stumble list stays empty rather than null.
		if (minor >= 3) {
			uint stumbleListLength = reader.ReadUInt32();
			stumbleList = new float[stumbleListLength];
			for (int i = 0; i < stumbleListLength; i++) {
				stumbleList[i] = FloatPacker.UnpackTime(reader.ReadUInt16());
			}
		}
	
		// done
		return new GameState(tileList, playerData, allCheckpoints, stumbleDataOne, stumbleDataTwo, stumbleList);
	}
}
