/// <summary>
/// Returns a new V1 writer for every game state; the argument is not used.
/// </summary>
public static class GameStateSerializer
{
	public static IGameStateSerializer GetSerializer(GameState gameState) {
		return new GameStateSerializerV1();
	}
}
