using System;
using System.IO;
using PinFlux;
using Xunit;

// Every test moves the application-data folder, which is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PinFlux.Tests
{
    /// <summary>
    /// Gives each test a fresh application-data folder and starts the database there as the
    /// program's start does.
    /// </summary>
    public abstract class FreshDatabase
    {
        protected readonly string AppData;

        protected FreshDatabase()
        {
            AppData = Path.Combine(Path.GetTempPath(), "pinflux-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Program.CreateDatabase();
            Globals.Language = new Language(Language.Lang.en);
        }
    }
}
