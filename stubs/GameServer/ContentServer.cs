// Stand-in for the publisher's user-content server: list.zip, previews/<name>.jpg and files/<name>.zip, built from the items of its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

public class ContentServer
{
	readonly string folder;

	public ContentServer(string folder)
	{
		this.folder = folder;
	}

	// An item is a folder <name>/ with <name>.txt (type, mode, author, version, title and descr lines) and <name>.jpg beside it
	IEnumerable<string> Items()
	{
		return Directory.GetDirectories(folder).Select(Path.GetFileName).Where(name => File.Exists(Path.Combine(folder, name + ".txt"))).OrderBy(name => name);
	}

	public byte[] Get(string file)
	{
		if (file == "list.zip")
			return Zip(new Dictionary<string, byte[]> { { "list.txt", Encoding.UTF8.GetBytes(List()) } });
		string name = Path.GetFileNameWithoutExtension(file);
		if (!Items().Contains(name))
			return null;
		if (file == "previews/" + name + ".jpg")
			return File.ReadAllBytes(Path.Combine(folder, name + ".jpg"));
		if (file == "files/" + name + ".zip")
			return Zip(Files(name));
		return null;
	}

	string List()
	{
		StringBuilder list = new StringBuilder();
		foreach (string name in Items())
		{
			DateTime date = Directory.GetFiles(Path.Combine(folder, name), "*", SearchOption.AllDirectories).Max(f => File.GetLastWriteTime(f));
			list.AppendLine("[" + name + "]");
			list.AppendLine(File.ReadAllText(Path.Combine(folder, name + ".txt")).Trim());
			list.AppendLine("date = " + date.ToString("dd/MM/yyyy"));
			list.AppendLine("crc = " + new DateTimeOffset(date).ToUnixTimeSeconds()); // a revision: grows with each change of the item
			list.AppendLine();
		}
		return list.ToString();
	}

	// The item's folder as zip entries, folders first: <name>/, <name>/sub/, <name>/file
	Dictionary<string, byte[]> Files(string name)
	{
		string root = Path.Combine(folder, name);
		Dictionary<string, byte[]> files = new Dictionary<string, byte[]> { { name + "/", null } };
		foreach (string dir in Directory.GetDirectories(root, "*", SearchOption.AllDirectories).OrderBy(d => d))
			files[name + "/" + dir.Substring(root.Length + 1).Replace('\\', '/') + "/"] = null;
		foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f))
			files[name + "/" + file.Substring(root.Length + 1).Replace('\\', '/')] = File.ReadAllBytes(file);
		return files;
	}

	static byte[] Zip(Dictionary<string, byte[]> files)
	{
		MemoryStream stream = new MemoryStream();
		using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			foreach (KeyValuePair<string, byte[]> file in files)
			{
				ZipArchiveEntry entry = zip.CreateEntry(file.Key);
				if (file.Value != null)
					using (Stream s = entry.Open())
						s.Write(file.Value, 0, file.Value.Length);
			}
		return stream.ToArray();
	}
}
