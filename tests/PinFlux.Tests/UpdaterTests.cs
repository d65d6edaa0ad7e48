/*
 * Tests of Updater.CheckUpdate run from the program's folder, where versioninfo.xml and the
 * AppUpdater.exe stand-in sit beside the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PinFlux;
using Xunit;

namespace PinFlux.Tests
{
    public class UpdaterTests
    {
        private static readonly string AppDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string AppData = Path.Combine(Path.GetTempPath(), "pinflux-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Points the application-data folder at a fresh temp folder; the database is not needed.
        /// </summary>
        public UpdaterTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        /// <summary>
        /// Calls CheckUpdate for the program's folder from another working directory, as a
        /// shortcut may start the program.
        /// </summary>
        private static void CheckUpdate()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try { new Updater(AppDir).CheckUpdate(); }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void CheckUpdateHandsVersionInfoAndProcessIdToAppUpdater()
        {
            int id = Process.GetCurrentProcess().Id;
            CheckUpdate();

            string dir = Path.Combine(AppData, "teknikforce");
            Assert.Equal("URL=https://updates.example/pinflux2/appcast.xml|VERSION=2.0.0|PROCID=" + id,
                File.ReadAllText(Path.Combine(dir, "jeetupdate.txt")));
            string log = Path.Combine(dir, "appupdater.log"), report = "";
            for (int i = 0; i < 100 && !report.EndsWith(")"); i++)
            {
                Thread.Sleep(100);
                if (File.Exists(log)) report = File.ReadAllText(log);
            }
            Assert.Equal("AppUpdater stand-in: URL=https://updates.example/pinflux2/appcast.xml VERSION=2.0.0 PROCID="
                + id + " (running)", report);
        }

        [Fact]
        public void MissingVersionElementThrowsAndWritesNoHandoff()
        {
            string xml = Path.Combine(AppDir, "versioninfo.xml"), original = File.ReadAllText(xml);
            try
            {
                File.WriteAllText(xml, "<versioninfo><appcast>https://updates.example/a.xml</appcast></versioninfo>");
                Assert.Throws<NullReferenceException>(() => CheckUpdate());
            }
            finally { File.WriteAllText(xml, original); }
            Assert.False(File.Exists(Path.Combine(AppData, "teknikforce", "jeetupdate.txt")));
        }
    }
}
