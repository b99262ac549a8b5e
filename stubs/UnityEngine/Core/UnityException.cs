// Stand-in for UnityEngine.UnityException (Unity 4 API): the exception the engine throws for misuse (e.g. a child index out of bounds).
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}
}
