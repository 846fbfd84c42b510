/*
 * Contract for rebuilding a GameState object from a byte array.
 */
using UnityEngine;

public interface IGameStateDeserializer {

	GameState Deserialize(byte[] bytes);
}
