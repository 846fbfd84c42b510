/// <summary>
/// Interface for GameState serializers of any type. For example,
/// we could have a binary serializer or a JSON serializer.
/// </summary>
using UnityEngine;

public interface IGameStateSerializer {

	/// <summary>
	/// The bytes must be readable by the IGameStateDeserializer of the same format.
	/// </summary>
	byte[] Serialize(GameState gameState);
}
