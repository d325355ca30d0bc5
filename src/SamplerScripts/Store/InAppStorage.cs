using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SamplerScripts.Store
{
    /// <summary>
    /// The unlocked in-app ids, one per line in the persistent data folder.
    /// </summary>
    public class InAppStorage
    {
        private static readonly string UnlockedInAppsDataPath = Application.persistentDataPath + "/unlocked-in-apps";

        public readonly List<string> UnlockedIaPs;

        private InAppStorage(List<string> unlockedIaPs)
        {
            UnlockedIaPs = unlockedIaPs;
        }

        /// <summary>
        /// A missing or unreadable file gives an empty storage; blank lines are skipped.
        /// </summary>
        public static InAppStorage LoadFromFile()
        {
            var unlockedIaPs = new List<string>();

            if (!File.Exists(UnlockedInAppsDataPath))
            {
                return new InAppStorage(unlockedIaPs);
            }

            try
            {
                foreach (var line in File.ReadAllLines(UnlockedInAppsDataPath))
                {
                    if (line.Length > 0 && !unlockedIaPs.Contains(line))
                    {
                        unlockedIaPs.Add(line);
                    }
                }
            }
            catch (IOException)
            {
                unlockedIaPs.Clear();
            }
            catch (UnauthorizedAccessException)
            {
                unlockedIaPs.Clear();
            }

            return new InAppStorage(unlockedIaPs);
        }

        /// <summary>
        /// Rewrites the whole file. The caller saves after every change.
        /// </summary>
        public void SaveToFile()
        {
            File.WriteAllLines(UnlockedInAppsDataPath, UnlockedIaPs.ToArray());
        }
    }
}
