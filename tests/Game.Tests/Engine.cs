// Test helper: one engine for the whole run (its state is static), reset before each test.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class EngineTest : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own folder from a fresh Guid, so the prefs file one test
		/// writes is never read by the next.
		/// </summary>
		protected readonly string Temp = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Directory.CreateDirectory(Temp);
			string root = AppContext.BaseDirectory;
			// Walks up from the test binary's directory to the folder holding the game's project
			// file, whose Resources folder the engine reads.
			while (!File.Exists(Path.Combine(root, "Assembly-CSharp.csproj")))
			{
				root = Path.GetDirectoryName(root);
			}
			EngineHost.Reset();
			EngineHost.ResourcesPath = Path.Combine(root, "Resources");
			EngineHost.PlayerPrefsPath = Path.Combine(Temp, "prefs.txt");
		}

		public void Dispose()
		{
			EngineHost.Reset();
			// Deletes the folder recursively, prefs file included.
			Directory.Delete(Temp, true);
		}
	}
}
