/*
 * Starts the external AppUpdater.exe from the AppPath folder after writing a one-line handoff file
 * with the update URL, the installed version and this process's id. URL and VERSION come from the
 * appcast and version elements of versioninfo.xml in the base directory, and the file is reread on
 * every access.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;

namespace PinFlux
{
    public class Updater
    {
        private const string UPDATE_FILE = "jeetupdate.txt";
        private const string UPDATE_INFILE = "versioninfo.xml";

        /// <summary>
        /// Set once per instance and written to the handoff file as PROCID.
        /// </summary>
        private string procid = Process.GetCurrentProcess().Id.ToString();
        public Updater(string appPath)
        {
            AppPath = appPath;
        }

        public string AppPath
        {
            get;
            set;
        }

        private string URL
        {
            get
            {
                XPathDocument document = new XPathDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,UPDATE_INFILE));
                // SelectSingleNode returns null when the element is missing, and InnerXml then
                // throws NullReferenceException.
                return document.CreateNavigator().SelectSingleNode(".//appcast").InnerXml;
            }
        }

        private string VERSION
        {
            get
            {
                XPathDocument document = new XPathDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UPDATE_INFILE));
                return document.CreateNavigator().SelectSingleNode(".//version").InnerXml;
            }
        }

        public void CheckUpdate()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = Path.Combine(AppPath, Globals.APP_UPDATER);

            // The handoff file is written before the updater starts, so it always finds current
            // values.
            CreateUpdateFile();
            Process.Start(startInfo);
        }

        private void CreateUpdateFile()
        {
            // Sits under the roaming application-data folder, which is created when missing.
            string updateFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\teknikforce\" + UPDATE_FILE;
            if (!File.Exists(updateFilePath))
            {
                string updateDir = Path.GetDirectoryName(updateFilePath);
                if (!Directory.Exists(updateDir))
                {
                    Directory.CreateDirectory(updateDir);
                }
            }

            // Overwrites any earlier content with pipe-separated KEY=value pairs, for example
            // URL=…|VERSION=…|PROCID=1234.
            File.WriteAllText(updateFilePath, "URL=" + URL + "|VERSION=" + VERSION + "|PROCID=" + procid);
        }
    }
}
