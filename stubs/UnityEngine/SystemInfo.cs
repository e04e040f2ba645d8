// Stand-in for UnityEngine.SystemInfo (Unity engine): the device's identifier, one per data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Made up on first use and kept in the data folder, so it stays the same for that folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Engine.DataPath, "device_id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Engine.DataPath);
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }
}
