using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

public class DotNetZip
{
	public static void Save(string fileAndPath, Stream stream) {
		SaveZip(Path.GetFileName(fileAndPath), fileAndPath, stream, null, null);
	}

	public static void Save(string fileName, string pathName, Stream stream) {
		Save(fileName, pathName, stream, null, null);
	}

	//the zip comment names the content whose password opens the file
	public static void Save(string fileName, string pathName, Stream stream, string password, string contentName) {
		SaveZip(fileName, pathName + fileName, stream, password, contentName);
	}

	private static void SaveZip(string entryName, string fileAndPath, Stream stream, string password, string contentName) {
		stream.Position = 0;
		using (ZipFile zip = new ZipFile()) {
			if (!string.IsNullOrEmpty(password)) {
				zip.Password = password;
				zip.Comment = contentName;
			}
			zip.AddEntry(entryName, stream);
			zip.Save(fileAndPath);
		}
	}

	public static Stream Load(string fileAndPath) {
		return Load(fileAndPath, null);
	}

	public static Stream Load(string fileAndPath, string password) {
		if (!File.Exists(fileAndPath)) {
			return null;
		}
		try {
			using (ZipFile zip = ZipFile.Read(fileAndPath)) {
				return Extract(zip, password);
			}
		} catch (ZipException) {
			return null; //a broken file gives no stream
		}
	}

	public static Stream Load(Stream stream) {
		stream.Position = 0;
		using (ZipFile zip = ZipFile.Read(stream)) {
			return Extract(zip, null);
		}
	}

	public static string CheckComment(string fileAndPath) {
		if (!File.Exists(fileAndPath)) {
			return null;
		}
		try {
			using (ZipFile zip = ZipFile.Read(fileAndPath)) {
				if (string.IsNullOrEmpty(zip.Comment)) {
					return null;
				}
				return zip.Comment;
			}
		} catch (ZipException) {
			return null; //a broken file has no comment, Load gives it no stream
		}
	}

	public static Dictionary<string, Stream> UnzipFiles(Stream stream) {
		Dictionary<string, Stream> files = new Dictionary<string, Stream>();
		stream.Position = 0;
		using (ZipFile zip = ZipFile.Read(stream)) {
			foreach (ZipEntry entry in zip) {
				MemoryStream output = new MemoryStream();
				if (!entry.IsDirectory) {
					entry.Extract(output);
					output.Position = 0;
				}
				files[entry.FileName] = output;
			}
		}
		return files;
	}

	private static Stream Extract(ZipFile zip, string password) {
		MemoryStream output = new MemoryStream();
		foreach (ZipEntry entry in zip) {
			if (entry.IsDirectory) {
				continue;
			}
			if (password != null) {
				entry.ExtractWithPassword(output, password);
			} else {
				entry.Extract(output);
			}
			break;
		}
		output.Position = 0;
		return output;
	}
}
