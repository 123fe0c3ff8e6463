// Stand-in for UnityEngine.SystemInfo: describes the machine this runs on; there is no graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString(); } }

        /// <summary>Processor clock in MHz (the maximum that the system reports, else 0).</summary>
        public static int processorFrequency
        {
            get
            {
                // Only Linux sysfs and /proc/cpuinfo are read, so other systems get 0 here, where
                // Unity reports the processor's frequency.
                var khz = ReadFile("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");
                long k;
                if (khz != null && long.TryParse(khz.Trim(), out k)) return (int)(k / 1000);
                double mhz;
                var s = CpuInfo("cpu MHz");
                if (s != null && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz)) return (int)Math.Round(mhz);
                return 0;
            }
        }

        /// <summary>Memory available to this process, in MB.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }

        static string ReadFile(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path) : null; }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }

        static string CpuInfo(string key)
        {
            var text = ReadFile("/proc/cpuinfo");
            if (text == null) return null;
            var line = text.Split('\n').FirstOrDefault(l => l.StartsWith(key, StringComparison.Ordinal) && l.Contains(':'));
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
