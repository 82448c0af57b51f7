using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TeltaZo
{
    /// <summary>A memory amount in bytes.</summary>
    public struct MemorySize
    {
        public ulong bytes;
        public float gb => bytes / 1073741824f;
    }

    /// <summary>Memory figures of the machine, as Win32_OperatingSystem names them.</summary>
    public class Memory
    {
        public MemorySize totalVisibleMemorySize, freePhysicalMemory, totalVirtualMemorySize, freeVirtualMemory;
    }

    public static class SystemUti
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength, dwMemoryLoad;
            public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX m);

        /// <summary>Physical memory and commit limit (virtual memory); zeros when unknown.</summary>
        public static Memory MemoryInfo()
        {
            Memory m = new Memory();
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    MEMORYSTATUSEX s = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
                    if (GlobalMemoryStatusEx(ref s))
                    {
                        m.totalVisibleMemorySize.bytes = s.ullTotalPhys;
                        m.freePhysicalMemory.bytes = s.ullAvailPhys;
                        m.totalVirtualMemorySize.bytes = s.ullTotalPageFile;
                        m.freeVirtualMemory.bytes = s.ullAvailPageFile;
                    }
                }
                else if (File.Exists("/proc/meminfo"))
                {
                    // values in kB, e.g. "MemTotal:  16318412 kB"
                    var kb = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':')).Where(p => p.Length == 2)
                        .ToDictionary(p => p[0], p => ulong.Parse(p[1].Trim().Split(' ')[0]) * 1024);
                    ulong Get(string k) => kb.TryGetValue(k, out ulong v) ? v : 0;
                    ulong free = Get("MemAvailable") > 0 ? Get("MemAvailable") : Get("MemFree");
                    m.totalVisibleMemorySize.bytes = Get("MemTotal");
                    m.freePhysicalMemory.bytes = free;
                    m.totalVirtualMemorySize.bytes = Get("MemTotal") + Get("SwapTotal");
                    m.freeVirtualMemory.bytes = free + Get("SwapFree");
                }
            }
            catch (Exception) { }
            return m;
        }
    }
}
