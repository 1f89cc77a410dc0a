// Stand-in for LitJson's JsonException: thrown by JsonMapper on malformed JSON.
using System;

namespace LitJson
{
	public class JsonException : Exception
	{
		public JsonException(string message) : base(message)
		{
		}

		public JsonException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
