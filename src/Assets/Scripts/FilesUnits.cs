/*
 * Routes unit-section reading to the pre-0.4.5 reader or the current one by the game's version,
 * while writing only uses the current format.
 */
using System.IO;

public class FilesUnits {

	public static void Read(Game game, Stream stream, long position) {
		if (Files.CompareVersions(game.version, "0.4.5") == "older") {
			FilesUnitsV044.Read(game, stream, position);
		}
		else {
			FilesUnitsV045.Read(game, stream, position);
		}
	}

	public static MemoryStream CreateStream() {
		return FilesUnitsV045.CreateStream();
	}

}
