// Stand-in for OpenNETCF.WindowsCE.MemoryManagement of the OpenNETCF device library (Windows CE
// only): available memory in bytes, read from /proc/meminfo (physical: MemAvailable, virtual:
// MemAvailable + SwapFree); 0 where the file cannot be read.
using System.IO;

namespace OpenNETCF.WindowsCE
{
	public static class MemoryManagement
	{
		public static long AvailablePhysicalMemory
		{
			get { return MemInfo("MemAvailable:"); }
		}

		public static long AvailableVirtualMemory
		{
			get { return MemInfo("MemAvailable:") + MemInfo("SwapFree:"); }
		}

		// The value of one /proc/meminfo line, given there in kB.
		static long MemInfo(string key)
		{
			try
			{
				foreach (string line in File.ReadAllLines("/proc/meminfo"))
				{
					if (line.StartsWith(key))
						return long.Parse(line.Substring(key.Length).Trim().Split(' ')[0]) * 1024;
				}
			}
			catch
			{
			}
			return 0;
		}
	}
}
