// Stand-in for the engine's SystemInfo: the machine's processor, memory and operating system as .NET
// reports them; there is no graphics device (the null one, supporting nothing) and no battery.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static float batteryLevel => -1f;
        public static string batteryStatus => "Unknown";
        public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// Unity's deviceType, operatingSystemFamily, graphicsDeviceType, copyTextureSupport and
        /// npotSupport are enums; here they are strings.
        /// </summary>
        public static string deviceType => "Desktop";
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string operatingSystemFamily =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows" : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "MacOSX"
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : "Other";
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Without /proc/cpuinfo, as on Windows or macOS, this is 0 and processorType falls back to
        /// the architecture name; Unity reports the real values there.
        /// </summary>
        public static int processorFrequency => (int)double.Parse(CpuInfo("cpu MHz") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
        public static string processorType => CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// This is the memory the .NET garbage collector may use, which a container or heap limit
        /// can make smaller than the physical memory Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceType => "Null";
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsShaderLevel => 0;
        public static bool graphicsUVStartsAtTop => false;
        public static string copyTextureSupport => "None";
        public static int maxCubemapSize => 0;
        public static int maxTextureSize => 0;
        public static string npotSupport => "None";
        public static int supportedRenderTargetCount => 0;
        public static bool supports2DArrayTextures => false;
        public static bool supports3DRenderTextures => false;
        public static bool supports3DTextures => false;
        public static bool supportsAsyncCompute => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsCubemapArrayTextures => false;
        public static bool supportsGPUFence => false;
        public static bool supportsImageEffects => false;
        public static bool supportsInstancing => false;
        public static bool supportsMotionVectors => false;
        public static bool supportsMultisampledTextures => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsTextureWrapMirrorOnce => false;
        public static bool usesReversedZBuffer => false;
        // No audio device is driven, and a desktop has none of these sensors.
        public static bool supportsAudio => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;

        /// A field of the first processor in the system's processor list, where there is one.
        static string CpuInfo(string field)
        {
            const string path = "/proc/cpuinfo";
            if (!File.Exists(path)) return null;
            string line = File.ReadLines(path).FirstOrDefault(l => l.StartsWith(field));
            return line?.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
