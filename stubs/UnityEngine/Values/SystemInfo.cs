// Stand-in for UnityEngine.SystemInfo (Unity 4 API): device facts taken from this machine.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		static string s_DeviceId;

		// Stable for this machine and user: a hash of the machine and user names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null)
				{
					byte[] hash;
					using (SHA1 sha = SHA1.Create())
						hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in hash)
						sb.Append(b.ToString("x2"));
					s_DeviceId = sb.ToString();
				}
				return s_DeviceId;
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
		// The machine's product name where the system tells it (Linux DMI), else the OS platform.
		public static string deviceModel
		{
			get
			{
				try
				{
					if (System.IO.File.Exists("/sys/class/dmi/id/product_name"))
					{
						string name = System.IO.File.ReadAllText("/sys/class/dmi/id/product_name").Trim();
						if (name.Length > 0)
							return name;
					}
				}
				catch (Exception)
				{
				}
				return Environment.OSVersion.Platform.ToString();
			}
		}
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}
}
