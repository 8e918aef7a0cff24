/*
 * Checks startup against the device database: a fresh folder gets its tables created once, and a
 * synced one lets a waiter log in. Tables() lists the table names through Master's shared
 * connection.
 */
using System.Collections.Generic;
using com.bratanix;
using Xunit;

namespace OrderPlusCe.Tests
{
    public class StartTests
    {
        static List<string> Tables()
        {
            var names = new List<string>();
            Master.connect();
            var cmd = Master.createCommand();
            // Lists every table in the database file, so the count of 14 covers all of them.
            cmd.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
            var rdr = cmd.ExecuteReader();
            while (rdr.Read()) names.Add((string)rdr[0]);
            rdr.Close();
            return names;
        }

        [Fact]
        public void CheckForDatabase_creates_the_14_tables_once()
        {
            Env.Fresh();
            Ui.Run(() => Form1.checkForDatabase(true));
            Assert.Equal(new[] { "Χρειάζεται συγχρονισμός!" }, Ui.Shown);
            Assert.Equal(14, Tables().Count);
            // On the existing database, the second call shows no message and adds no table.
            Ui.Run(() => Form1.checkForDatabase(true));
            Assert.Empty(Ui.Shown);
            Assert.Equal(14, Tables().Count);
        }
    
        [Fact]
        public void Sync_all_fills_the_master_tables_and_a_waiter_logs_in()
        {
            Env.Synced();
            Assert.Empty(Ui.Shown);
            // Seller 11 with password 1111 at table 3; afterwards Master.login holds the table
            // code and reselId holds the seller.
            var k = Env.Login("11", "1111", "3");
            Assert.True(k.ok);
            Assert.Equal("3", Master.login);
            Assert.Equal(11, Master.reselId);
        }
    }
}
