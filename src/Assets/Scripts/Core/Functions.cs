using UnityEngine;
using System.IO;

// Helpers for angles, curves, textures, streams and folders.
public class Functions {

	public static string GetMyDocsFolder() {
		return Application.persistentDataPath.TrimEnd('/') + "/";
	}

	public static float Sin(float degrees) {
		return Mathf.Sin(degrees * Mathf.Deg2Rad);
	}

	public static float Tan(float degrees) {
		return Mathf.Tan(degrees * Mathf.Deg2Rad);
	}

	public static float Atan(float value) {
		return Mathf.Atan(value) * Mathf.Rad2Deg;
	}

	// Angle of the vector between two points on the map, clockwise from the x axis
	public static float GetVectorsAngle(Vector3 from, Vector3 to) {
		return Mathf.Atan2(from.z - to.z, to.x - from.x) * Mathf.Rad2Deg;
	}

	// Rotation around y that turns a unit from one point towards another
	public static float GetUnitVectorsAngle(Vector3 from, Vector3 to) {
		return Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
	}

	public static Vector3 GetAngleVector(float degrees) {
		return new Vector3(Sin(degrees), 0, Mathf.Cos(degrees * Mathf.Deg2Rad));
	}

	// 1 when the target lies to the right of forward, -1 to the left, 0 straight ahead or behind
	public static float GetDirection(Vector3 forward, Vector3 targetDir, Vector3 up) {
		float dir = Vector3.Dot(Vector3.Cross(forward, targetDir), up);
		return dir > 0 ? 1 : (dir < 0 ? -1 : 0);
	}

	public static Vector3 quadraticBezierPoint(float t, Vector3 start, Vector3 end, Vector3 control) {
		float u = 1 - t;
		return u * u * start + 2 * u * t * control + t * t * end;
	}

	public static Vector3 quadraticBezierRotationVector(float t, Vector3 start, Vector3 end, Vector3 control) {
		return 2 * (1 - t) * (control - start) + 2 * t * (end - control);
	}

	public static float quadraticBezierAngle(float t, Vector3 start, Vector3 end, Vector3 control) {
		Vector3 d = quadraticBezierRotationVector(t, start, end, control);
		return Mathf.Atan2(d.z, d.x) * Mathf.Rad2Deg;
	}

	public static bool IsPowerOfTwo(int x) {
		return x > 0 && (x & (x - 1)) == 0;
	}

	// Radius of the smallest hex blob holding this many hexes
	public static int GetBlobRange(int hexCount) {
		int range = 0;
		while (1 + 3 * range * (range + 1) < hexCount) {
			range++;
		}
		return range;
	}

	public static void FillTexture(Texture2D texture, Color color) {
		for (int x = 0; x < texture.width; x++) {
			for (int y = 0; y < texture.height; y++) {
				texture.SetPixel(x, y, color);
			}
		}
		texture.Apply();
	}

	public static void CopyStream(Stream input, Stream output) {
		if (input.CanSeek) {
			input.Position = 0;
		}
		input.CopyTo(output);
	}

	public static void CopyStream(Stream input, Stream output, long position, long length) {
		byte[] buffer = new byte[32768];
		input.Position = position;
		while (length > 0) {
			int read = input.Read(buffer, 0, (int)Mathf.Min(buffer.Length, length));
			if (read <= 0) {
				break;
			}
			output.Write(buffer, 0, read);
			length -= read;
		}
	}
}
