/*
 * Saves a list of PerformanceMonitor objects to a temp file with BinaryFormatter and reads them
 * back. Objects are written one after another into a single stream and read until the stream ends.
 * The file name is fixed once per process, so a read finds only what that same process run wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace WeakPasswords
{
    internal static class SerializerUtils
    {
        private static readonly string tempDir = Environment.ExpandEnvironmentVariables("%temp%");

        /// <summary>
        /// Built when the class is first used, from the UTC time and the assembly version, so each
        /// process run uses its own file.
        /// </summary>
        private static readonly string monitorsStateFile = Path.Combine(tempDir,
                string.Format("falcon_identity_protection_deployment_planner_monitors_state_{0}_{1}.dat",
                DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss"), Assembly.GetExecutingAssembly().GetName().Version.ToString()));

        /// <summary>
        /// FileMode.Create truncates any earlier file. Each monitor is locked while it is
        /// serialized, so code that locks the same monitor cannot change it mid-write. Exceptions
        /// are logged and swallowed, which can leave only the monitors written so far.
        /// </summary>
        public static void WriteStateToFile(List<PerformanceMonitor> performanceMonitors)
        {
            Logger.WriteLine("Serializing Performance Monitors object into {0}", monitorsStateFile);
            using (FileStream persistentData = new FileStream(monitorsStateFile, FileMode.Create))
            {
                persistentData.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                try
                {
                    foreach (PerformanceMonitor monitor in performanceMonitors)
                    {
                        lock (monitor)
                        {
                            serializer.Serialize(persistentData, monitor);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(e);
                }

                persistentData.Flush();
            }
        }

        /// <summary>
        /// Returns an empty list for an empty file and null if deserializing fails. A missing file
        /// throws from the FileStream constructor, outside the try block.
        /// </summary>
        public static List<PerformanceMonitor> ReadPerformanceMonitorsFromFile()
        {
            using (FileStream persistentData = new FileStream(monitorsStateFile, FileMode.Open))
            {
                List<PerformanceMonitor> performanceMonitors = new List<PerformanceMonitor>();
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                try
                {
                    persistentData.Position = 0;
                    while (persistentData.Position != persistentData.Length)
                    {
                        PerformanceMonitor monitor = (PerformanceMonitor)serializer.Deserialize(persistentData);
                        performanceMonitors.Add(monitor);
                    }

                    return performanceMonitors;
                }
                catch (Exception e)
                {
                    Logger.WriteLine(e);
                }
            }
            return null;
        }
    }
}
