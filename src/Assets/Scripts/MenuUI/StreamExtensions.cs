using System.IO;

public static class StreamExtensions
{
	public static byte[] StreamToBytes(this Stream stream)
	{
		MemoryStream memoryStream = new MemoryStream();
		Functions.CopyStream(stream, memoryStream);
		return memoryStream.ToArray();
	}

	public static void CopyStream(this Stream input, Stream output)
	{
		Functions.CopyStream(input, output);
	}
}
