using System;
using PinFlux;
using Xunit;

namespace PinFlux.Tests
{
    public class StartTests : FreshDatabase
    {
        [Fact]
        public void FreshStartLeavesDatabaseAtCurrentVersion()
        {
            Assert.Equal((double)Globals.DATABASE_VERSION, Manager.GetDatabaseVersion());
        }
    }
}
