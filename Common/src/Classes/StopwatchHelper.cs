/*
 * Times a block of code: creating an instance starts a stopwatch, and disposing it (for example at
 * the end of a using block) stops it and adds a line with the time, the given method name and the
 * elapsed milliseconds to a list shared by every instance. SaveToFile later appends all collected
 * lines to a text file in an "Exceptions" folder next to the executing assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
namespace Common.Classes
{
    public class StopwatchHelper : IDisposable
    {
        private const string LOG_FILES_FOLDER = "Exceptions";
        /// <summary>
        /// Formatted once, from the time the static fields are initialized, to the minute, so every
        /// SaveToFile call in one run writes to the same file.
        /// </summary>
        private static string PERF_LOG_FILE_NAME = string.Format("perf_{0:ddMMyy_HH_mm}.txt", DateTime.Now);
        private static readonly string _appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private static List<string> _logs = new List<string>();
        private readonly Stopwatch _sw;
        private readonly string _methodName;


        public StopwatchHelper(string methodName)
        {
            _methodName = methodName;
           _sw = Stopwatch.StartNew();
        } 

        public void Dispose()
        {
            _sw.Stop();
            // Produces lines shaped like "time::LoadOrders::125" for a 125 ms call.
            _logs.Add(DateTime.Now.ToString() + "::" + _methodName + "::" + _sw.ElapsedMilliseconds);
        }

        public static void SaveToFile()
        {
            if (!Directory.Exists(Path.Combine(_appPath, LOG_FILES_FOLDER)))
                Directory.CreateDirectory(Path.Combine(_appPath, LOG_FILES_FOLDER));

            // Append mode (true) adds to an existing file of the same name instead of replacing
            // it.
            StreamWriter streamWriter = new StreamWriter(Path.Combine(_appPath, LOG_FILES_FOLDER, PERF_LOG_FILE_NAME), true, Encoding.GetEncoding("windows-1252"));
            foreach (string log in _logs)
                streamWriter.WriteLine(log);

            streamWriter.Close();
        }
    }
}
