/*
 * Checks that the start menu follows both the connection state and the master's lottery flag. It
 * starts once with defaults, then again with the host reporting no connection and the Settings
 * table turning lottery off.
 */
using System;
using SQLite;
using Xunit;

namespace Receiving.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMenuWithTheConnectionStateAndLotteryAsTheMasterAllows()
        {
            Phone.Ready();
            Assert.StartsWith("== Menu ==", Phone.Screen);
            Assert.True(Phone.Shows("1. Connected"));
            Assert.Contains("[button] Lottery", Phone.Screen);

            Environment.SetEnvironmentVariable("RECEIVING_CONNECTED", "0");
            using (var db = new SQLiteConnection(MasterDAL.DBFilePath))
            {
                db.Execute("UPDATE Settings SET LotteryEnabled = 0");
            }
            // The finally block restores both the variable and the flag, because the master
            // database file is used by other tests too.
            try
            {
                Phone.Start();
                Assert.True(Phone.Shows("1. Not connected"));
                Assert.DoesNotContain("Lottery", Phone.Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RECEIVING_CONNECTED", null);
                using (var db = new SQLiteConnection(MasterDAL.DBFilePath))
                {
                    db.Execute("UPDATE Settings SET LotteryEnabled = 1");
                }
            }
        }
    }
}
