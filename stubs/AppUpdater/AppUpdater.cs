/*
 * Stand-in for AppUpdater.exe, the separate updater program that Updater.CheckUpdate starts and
 * that is not available here. It reads the handoff file (application data +
 * teknikforce/jeetupdate.txt, URL=…|VERSION=…|PROCID=…), checks whether the process PROCID names
 * is running, and prints what it found; the same line goes to teknikforce/appupdater.log beside
 * the handoff file. Exit code 0 when the file was read, 1 when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace AppUpdater
{
    /// <summary>
    /// Reports the handoff file instead of downloading and installing an update.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "teknikforce");
            string handoff = Path.Combine(dir, "jeetupdate.txt");
            if (!File.Exists(handoff))
            {
                Console.Error.WriteLine("AppUpdater stand-in: " + handoff + " not found");
                return 1;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in File.ReadAllText(handoff).Split('|'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    values[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }

            string url, version, procid;
            values.TryGetValue("URL", out url);
            values.TryGetValue("VERSION", out version);
            values.TryGetValue("PROCID", out procid);

            string state = "not running";
            int id;
            if (int.TryParse(procid, out id))
            {
                try
                {
                    Process.GetProcessById(id);
                    state = "running";
                }
                catch (ArgumentException)
                {
                }
            }

            string report = "AppUpdater stand-in: URL=" + url + " VERSION=" + version + " PROCID=" + procid + " (" + state + ")";
            Console.WriteLine(report);
            File.WriteAllText(Path.Combine(dir, "appupdater.log"), report);
            return 0;
        }
    }
}
