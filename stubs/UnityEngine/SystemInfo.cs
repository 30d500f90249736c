// Stand-in for the Unity engine (UnityEngine.SystemInfo): the real machine's OS and CPU; no graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }

		public static string processorType
		{
			get
			{
				string line = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
				// Without a model name line in /proc/cpuinfo this stub gives the process
				// architecture, such as X64, where Unity names the processor.
				return line != null ? line.Substring(line.IndexOf(':') + 1).Trim() : RuntimeInformation.ProcessArchitecture.ToString();
			}
		}

		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static int graphicsMemorySize { get { return 0; } }
	}
}
