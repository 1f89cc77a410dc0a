/*
 * Reads and writes the game's binary file format: a section table (one count byte, then one Int64
 * length per section enum value) followed by each section's bytes, joined in enum order, so a
 * section's offset is the sum of the lengths before it. SaveToDisk builds the sections through
 * SaveScenario and passes the stream to DotNetZip, optionally with a content password; a scenario
 * gets its own folder. LoadHeader and LoadIntoScene first get an unzipped stream, using the
 * password of the content named in the zip comment. LoadHeader reads only the header, while
 * LoadIntoScene sends every present section to its reader. UpdateFile rebuilds a file,
 * regenerating chosen sections and copying the rest, and LoadStrings fills the static name and
 * description from a language text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Files
{
	/// <summary>
	/// Enum order is the on-disk order, and each value is its slot in the section table; value 0 is
	/// the table itself, so adding or reordering values changes the count byte and every offset.
	/// </summary>
	public enum sections { section, header, campaign, scenario, units, ai, chat, replay, skip, recording };
	/// <summary>
	/// SaveScenario always adds slot 0, the table, so it is not listed in these sets.
	/// </summary>
	public static Files.sections[] scenarioSections = { Files.sections.header, Files.sections.campaign, Files.sections.scenario, Files.sections.units, Files.sections.ai };
	/// <summary>
	/// Same as the scenario set, plus replay and recording.
	/// </summary>
	public static Files.sections[] savegameSections = { Files.sections.header, Files.sections.campaign, Files.sections.scenario, Files.sections.units, Files.sections.ai, Files.sections.replay, Files.sections.recording };
	/// <summary>
	/// Every value in enum order; the write and read loops walk this to keep sections in layout
	/// order.
	/// </summary>
	public static Files.sections[] allSections = { Files.sections.section, Files.sections.header, Files.sections.campaign, Files.sections.scenario, Files.sections.units, Files.sections.ai, Files.sections.chat, Files.sections.replay, Files.sections.skip, Files.sections.recording };
	/// <summary>
	/// The skip section packs these as a complete nested file with its own table.
	/// </summary>
	public static Files.sections[] skipSections = { Files.sections.header, Files.sections.campaign, Files.sections.scenario, Files.sections.units, Files.sections.ai };
	public enum types {scenario, savegame, multiplayer, campaign}

	/// <summary>
	/// Set by LoadStrings; if there is no text file or key, the name falls back to the file name
	/// and the description stays empty.
	/// </summary>
	public static string scenarioName;
	public static string scenarioDescr;

	public static void SaveToDisk(string fileName, string pathName, Files.types type) {
		// Passes the currently loaded content, so its password and name are applied to the zip.
		SaveToDisk(fileName, pathName, type, App.game.content);
	}
	public static void SaveToDisk(string fileName, string pathName, Files.types type, Content content) {
		//saves all savefiles in the savegame/ or scenarios/ folder

		//create folder if not exists
		if (!Directory.Exists(pathName)) {
			Directory.CreateDirectory(pathName);
		}

		// Every type except savegame, including multiplayer and campaign, gets the scenario
		// section set.
		Files.sections[] includedSections = Files.scenarioSections;
		if (type == Files.types.savegame) includedSections = Files.savegameSections;
		System.IO.Stream stream = Files.SaveScenario(includedSections);

		//Create a new folder and file structure
		//savedFiles/scenarioName/scenario.scn
		if (type == Files.types.scenario) {
			//remove the extension if name, fixes bug in multiplayer that caused path to be *.scn/scenario.scn instead of just *.scn
			string fixedName = fileName;
			// The last four characters are cut, so "Map.scn" becomes folder "Map" and the file is
			// written as Map/scenario plus extension; the folder's write time is refreshed on
			// every save.
			if (fixedName.Contains(App.extensionScenario)) //check if correct extension (.scn for now, might chang in the future)
				fixedName = fixedName.Substring(0, fixedName.Length - 4); //removes the last 4 letters of string name such as .scn
			if (!Directory.Exists(pathName + fixedName)) Directory.CreateDirectory(pathName + fixedName);
			Directory.SetLastWriteTime(pathName + fixedName, DateTime.Now);
			fileName = "scenario" + App.extensionScenario;
			pathName = pathName + fixedName + "/";
		}

		// With content, the zip is saved with that content's password and name; without, it is
		// saved with neither.
		if (content != null) DotNetZip.Save(fileName, pathName, stream, content.password, content.name);
		else DotNetZip.Save(fileName, pathName, stream);

		// The section stream is closed only after DotNetZip has used it.
		stream.Close();
    }

	public static void SaveToDisk(string fileName, string pathName, MemoryStream stream) {
		SaveToDisk(pathName + fileName, stream);
	}

	/// <summary>
	/// Writes an already built stream, such as one from UpdateFile, unchanged and then closes it.
	/// </summary>
	public static void SaveToDisk(string fileAndPath, MemoryStream stream) {
		DotNetZip.Save(fileAndPath, stream);
		stream.Close();
    }
	
	public static System.IO.Stream SaveScenario(Files.sections[] includedSections) {
		// The count comes from the enum, currently 10 values, so the table in slot 0 takes 1 +
		// 8*10 = 81 bytes.
		byte sectionCount = (byte)Enum.GetValues (typeof(Files.sections)).Length;
		long[] sectionLengths = new long[sectionCount];
		System.IO.MemoryStream[] sections = new MemoryStream[sectionCount];
				
		// Sections not included stay null and keep length 0 in the table, which readers treat as
		// absent.
		for (int i = 0; i < includedSections.Length; i++) {
			sections [(int)includedSections[i]] = GetSectionData (includedSections[i]);
			sectionLengths [(int)includedSections[i]] = sections [(int)includedSections[i]].Length;
		}
		sectionLengths [0] = 1 + 8*sectionCount;
		// The table is built only once all lengths are known.
		sections [0] = CreateSectionsData (sectionCount, sectionLengths);
				
		MemoryStream stream = new System.IO.MemoryStream ();
		// Writing in enum order puts each section at the sum of earlier lengths; null slots write
		// nothing, which matches their zero length.
		foreach (Files.sections section in Files.allSections) {
			if (sections [(int)section] != null) {
				sections [(int)section].WriteTo (stream);
				sections [(int)section].Close ();
			}
		}
		// The returned stream is left at its end; LoadSectionsData resets Position to 0 before
		// reading.
		return stream;
	}

	public static Game LoadHeader(Game game) {

		//load scenario and set stream
		//example file: scenarios/Scenarios/TestScenario/scenario.scn
		System.IO.Stream stream = null;
		// When game.stream is already set, it is copied and the disk is not read.
		if (game.stream == null) {
			// Resources.Load takes names without extension, so the six characters of ".bytes" are
			// cut.
			if (game.fileName.Contains (".bytes")) { //fix for scenario folder hidden files arising in webgl
				//character splitting used to remove extension name ".bytes" from fileName
				TextAsset textAsset = Resources.Load("Scenario/" + game.fileName.Substring(0, game.fileName.Length - 6)) as TextAsset;
				stream = new MemoryStream(textAsset.bytes);
				LoadStrings(game.fileName.Substring(0, game.fileName.Length - 6), game.GetPath());
			} else {
				// The extension decides the type: savegames and recordings are single files in
				// GetPath, while a scenario is a folder holding the scenario file.
				if (game.fileName.ToLower().Contains (App.extensionSave)) {
					game.fileType = Game.types.savegame;
					stream = LoadWithPasswordCheck (game.fileName, game.GetPath ());
				} else if (game.fileName.ToLower ().Contains (App.extensionRecording)) {
					game.fileType = Game.types.recording;
					stream = LoadWithPasswordCheck (game.fileName, game.GetPath ());
				} else {
					game.fileType = Game.types.scenario;
					stream = LoadWithPasswordCheck ("scenario" + App.extensionScenario, game.GetPath () + game.fileName + "/");
                }

				// The text file lives in the folder named without the four-character extension.
				if (game.fileName.Contains (App.extensionScenario) || game.fileName.Contains(".scn"))
					LoadStrings (game.fileName.Substring (0, game.fileName.Length - 4), game.GetPath ());
				else
					LoadStrings (game.fileName, game.GetPath ());
			}
		} else {
			// Working on a copy lets the Close below leave game.stream open.
			stream = new MemoryStream ();
			Functions.CopyStream (game.stream, stream);
		}

		// Stream is null when the required content is missing (see LoadWithPasswordCheck).
		if (stream != null) {
			long[] sectionPositions = LoadSectionsData (stream);
			// Header is slot 1, so its position equals the table length, 81 with the current enum.
			long position = GetSectionPosition (sectionPositions, Files.sections.header);
			FilesHeader.Read (game, stream, position);
			stream.Close ();
		} else {
			Debug.Log ("Error: failed to created stream");
		}

		return game;
	}

	public static System.IO.Stream LoadWithPasswordCheck(string fileName, string filePath) {
		return LoadWithPasswordCheck (filePath + fileName);
	}

	public static System.IO.Stream LoadWithPasswordCheck(string fileAndPath) {
		// A non-null zip comment names the content whose password opens the file; if that content
		// is not found, null is returned and callers must handle it.
		string comment = DotNetZip.CheckComment (fileAndPath);
		if (comment != null) {
			Content content = ContentManager.GetContentByName (comment);
			if (content != null) {
				return DotNetZip.Load(fileAndPath, ContentManager.content[comment].password);
			} else {
				Debug.Log ("DLC unavailable: " + comment + " (" + fileAndPath + ")");
				return null; //required DLC not found
			}
		} else {
			return DotNetZip.Load(fileAndPath, null);
		}
	}

	public static void LoadIntoScene(Game game) {
		game.loaded = true;

		System.IO.Stream stream = new MemoryStream ();
		// Copied so game.stream remains usable after this stream is closed.
		Functions.CopyStream (game.stream, stream);

		long[] sectionPositions = LoadSectionsData (stream);

		// AI is cleared before the sections are read, so the ai section sets its data from empty.
		AI.Clear ();

		//Load scenario sections into scene (such as map tiles, dome positions, AI settings)
		long position = 0;
		foreach (Files.sections section in Files.allSections) {
			// A table shorter than the enum skips the sections it lacks, and zero-length sections
			// do not move position. Slot 0 has a nonzero length, so its reader does nothing, but
			// its length advances position past the table.
			if (sectionPositions.Length > (int)section && sectionPositions[(int)section] > 0) {
				// LoadHeader may already have read the header.
				if (section != Files.sections.header || !game.headerLoaded) //skip header if already loaded
					LoadSectionData (game, stream, section, position, sectionPositions[(int)section]);
				position += sectionPositions [(int)section];
			}
		}
		stream.Close ();

		CropMap.cropping = false;
    }
	
	/// <summary>
	/// Sections in updatedSections are regenerated from the current game state; all others are
	/// copied byte for byte from sourceStream at offsets summed from its table.
	/// </summary>
	public static MemoryStream UpdateFile(System.IO.Stream sourceStream, List<Files.sections> updatedSections) {
		byte sectionCount = (byte)Enum.GetValues (typeof(Files.sections)).Length;

		long[] sourceSectionLengths = new long[sectionCount];
		// The array read from the source replaces the one allocated above, so its length is the
		// source's own count.
		sourceSectionLengths = Files.LoadSectionsData (sourceStream);

		//create file
		long[] sectionLengths = new long[sectionCount];
		System.IO.MemoryStream[] sections = new MemoryStream[sectionCount];
		foreach (Files.sections section in Files.allSections) {
			//should section data be overwritten or copied?
			bool copySection = true;
			foreach (Files.sections updatedSection in updatedSections) {
				if (section == updatedSection) {
					sections [(int)section] = GetSectionData (section);
					copySection = false;
					break;
				}
			}

			//copy section from source
			if (copySection) {
				//load from source
				long position = 0;
				long length = 0;
				// Offset is the sum of earlier lengths. For example, lengths [81, 40, 0, 500] give
				// scenario (3) position 121 and length 500. If the source table has no entry for
				// this section, length stays 0.
				for (int i = 0; i < sourceSectionLengths.Length; i++) {
					if (i != (int)section) {
						position += sourceSectionLengths [i];
					} else {
						length = sourceSectionLengths [i];
						break;
					}
				}

				sections [(int)section] = new MemoryStream ();
				Functions.CopyStream (sourceStream, sections [(int)section], position, length);
			}

			// Unless slot 0 is in updatedSections, the old table is copied here and then replaced
			// by a fresh one below.
			sectionLengths [(int)section] = sections [(int)section].Length;
		}
		sections [0] = CreateSectionsData (sectionCount, sectionLengths);

		MemoryStream stream = new System.IO.MemoryStream ();
		// Unlike SaveScenario, every slot is non-null here, so all sections are written.
		foreach (Files.sections section in Files.allSections) {
			sections [(int)section].WriteTo (stream);
			sections [(int)section].Close ();
		}

		return stream;
	}

	/// <summary>
	/// Returns "newer", "older" or "equal" for v1 against v2, comparing dot-separated parts as
	/// integers; a non-numeric part makes int.Parse throw.
	/// </summary>
	public static string CompareVersions(string v1, string v2) {
		string output = "equal";
		string[] v1s = v1.Split (new char[]{ '.' });
		string[] v2s = v2.Split (new char[]{ '.' });
		for (int i = 0; i < v1s.Length; i++) {
			// A part that v1 has and v2 lacks counts as newer: "1.2.0" against "1.2" gives newer.
			if (i >= v2s.Length || v2s [i] == null || int.Parse (v1s [i]) > int.Parse (v2s [i])) {
				output = "newer";
				break;
			} else if (int.Parse (v1s [i]) < int.Parse (v2s [i])) {
				output = "older";
				break;
			} else if (int.Parse (v1s [i]) == int.Parse (v2s [i])) {
				output = "equal"; //continue to next iteration
			}
		}
		//check if versions have the same equal sections but is of different length, this makes older versions (1.1.28 vs 1.2) compare correctly
		if (output == "equal" && v1s.Length < v2s.Length) {
			// "1.2" against "1.2.0": shared parts are equal and v1 is shorter, so it is older.
			// "1.1.28" against "1.2" already stops at part 1, where 1 < 2.
			output = "older";
		}
		return output;
	}

	private static MemoryStream CreateSectionsData(byte sectionCount, long[] sectionLengths) {
		MemoryStream stream = new System.IO.MemoryStream ();
		BinaryWriter writer = new BinaryWriter (stream);
		// One count byte, then count Int64 lengths, written little-endian by BinaryWriter.
		writer.Write (sectionCount);
		for (int i = 0; i < sectionCount; i++) {
			writer.Write (sectionLengths [i]);
		}

		return stream;
	}

	/// <summary>
	/// Overwrites a single length entry at byte 1 + index*8, for example units (4) at byte 33. The
	/// stream is left just after the written value, and the section bytes themselves are not
	/// changed.
	/// </summary>
	public static void ChangeSectionsData(System.IO.Stream stream, Files.sections section, long newLength) {
		BinaryWriter writer = new BinaryWriter (stream);
		stream.Position = 1 + (int)section * 8;
		writer.Write (newLength);
	}

	/// <summary>
	/// Always reads from position 0 and returns lengths, not offsets; callers sum them.
	/// </summary>
	public static long[] LoadSectionsData(System.IO.Stream stream) {
		BinaryReader reader = new BinaryReader (stream);
		stream.Position = 0;
		int sectionCount = reader.ReadByte ();
		long[] sectionLengths = new long[sectionCount];
		for (int i = 0; i < sectionCount; i++) {
			sectionLengths [i] = reader.ReadInt64 ();
		}
		return sectionLengths;
	}

	/// <summary>
	/// Sums the lengths of all earlier slots, including zero-length ones; for header (1) that is
	/// just the table length.
	/// </summary>
	public static long GetSectionPosition(long[] sectionPositions, Files.sections section) {
		long position = 0;
		for (int i = 0; i < sectionPositions.Length; i++) {
			if (i == (int)section)
				break;
			position += sectionPositions [i];
		}
		return position;
	}

	/// <summary>
	/// Each section is built from the current game state; skip nests a whole file, and recording is
	/// a copy taken from Recording.
	/// </summary>
	private static MemoryStream GetSectionData(Files.sections section) {
		switch (section) {
		case Files.sections.header:
			return FilesHeader.CreateStream ();
		case Files.sections.campaign:
			return FilesCampaign.CreateStream ();
		case Files.sections.scenario:
			return FilesScenario.CreateStream ();
		case Files.sections.units:
			return FilesUnits.CreateStream ();
		case Files.sections.ai:
			return FilesAI.CreateStream ();
		case Files.sections.chat:
			return FilesChat.CreateStream ();
		case Files.sections.replay:
			return FilesReplay.CreateStream ();
		case Files.sections.recording:
			return Recording.GetRecordingCopy ();
		case Files.sections.skip:
			return (MemoryStream)SaveScenario (skipSections);
		default:
			// Slot 0 gets an empty stream here, but SaveScenario and UpdateFile replace it with
			// the table.
			return new MemoryStream ();
		}
	}

	/// <summary>
	/// Readers get absolute offsets into the shared stream; only scenario and recording are also
	/// given their length.
	/// </summary>
	private static void LoadSectionData(Game game, System.IO.Stream stream, Files.sections section, long position, long length) {
		switch (section) {
		case Files.sections.header:
			FilesHeader.Read (game, stream, position);
			break;
		case Files.sections.campaign:
			FilesCampaign.Read (game, stream, position);
			break;
		case Files.sections.scenario:
			FilesScenario.Read (game, stream, position, length);
			break;
		case Files.sections.units:
			FilesUnits.Read (game, stream, position);
			break;
		case Files.sections.ai:
			FilesAI.Read (game, stream, position);
			break;
		case Files.sections.chat:
			FilesChat.Read (game, stream, position);
			break;
		case Files.sections.replay:
			FilesReplay.Read (game, stream, position);
			break;
		case Files.sections.recording:
			Recording.LoadStream (game, stream, position, length);
			break;
		default:
			break;
		}
	}

	public static void LoadStrings(string fileName, string pathName) {
		//Defaults
		scenarioName = fileName;
		scenarioDescr = string.Empty;

		//load from text_##.txt file
		//example file: scenarios/Scenarios/TestScenario/text_en.txt
		if (!System.IO.File.Exists (pathName + fileName + "/text_" + App.language + ".txt")) {
			// Without a text file for App.language, the defaults set above are kept.
			return;
		}
		System.IO.StreamReader reader = new System.IO.StreamReader (pathName + fileName + "/text_" + App.language + ".txt");
		string readLine = reader.ReadLine ();
		while (readLine != null) {
			if (readLine != string.Empty) {
				// Lines starting with "//" are skipped; a one-character line is checked first
				// because Substring(0, 2) needs two characters.
				if (readLine.Length == 1 || readLine.Substring(0, 2) != "//") {
					//check if not comment >> //comment
					string key, value;
					// Splits at the first '=', so a value may itself contain '='; lines without
					// '=' and unknown keys are ignored.
					int curPos = readLine.IndexOf("=");
					if (curPos != -1) {
						key = readLine.Substring (0, curPos).Trim();
						value = readLine.Substring (curPos+1).Trim();

						//select values
						if (key == "scenario_name") {
							scenarioName = value;
						} else if (key == "scenario_descr") {
							scenarioDescr = value.Replace("|", "\n"); //replaces '|' with '\n' (newline)
						}
					}
				}
			}
			readLine = reader.ReadLine ();
		}
		reader.Close ();
	}
}
