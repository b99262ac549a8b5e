// Stand-in-only: puts the static state of the subsystems (network, audio listener, GUI, physics settings, cameras, keyboard) back to the start; for EngineHost.Reset.
namespace UnityEngine
{
	internal static class SystemsReset
	{
		internal static void ResetAll()
		{
			Network.Reset();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			GUI.Reset();
			GUILayout.Reset();
			GUIUtility.hotControl = 0;
			Physics.Reset();
			Camera.current = null;
			iPhoneKeyboard.Reset();
		}
	}
}
