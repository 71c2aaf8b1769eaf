// Stand-in for Unity's SystemInfo and Cursor (UnityEngine): describes the machine the stand-in runs on.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Host.DeviceId; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Gives the OS and its architecture, where Unity reports the hardware model.
        /// </summary>
        public static string deviceModel
        {
            get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
