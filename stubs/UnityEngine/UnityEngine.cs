// A stand-in for the Unity engine, a host that is not rebuilt here: only the members that LogUtil
// calls, so that it runs in a plain .NET program.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer, OSXPlayer, WindowsPlayer }

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	/// <summary>
	/// The desktop player of the OS this runs on, with its folders beside the running program.
	/// Each value can be set, to act as another player or to pick the folder.
	/// </summary>
	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static String dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		public static String persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
	}
}
