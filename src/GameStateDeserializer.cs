/// <summary>
/// Picks the V1 reader for header major 1 with minor 1 to 3; shorter input or any other version
/// gets the reader that returns null.
/// </summary>
public static class GameStateDeserializer {

	public static IGameStateDeserializer GetDeserializer(byte[] file) {
		if (file == null || file.Length < 2) {
			return new GameStateDeserializerInvalid();
		}

		byte major = file[0];
		byte minor = file[1];

		if (major == 1 && (minor >= 1 && minor <= 3)) {
			return new GameStateDeserializerV1();
		} else {
			return new GameStateDeserializerInvalid();
		}
	}
}
