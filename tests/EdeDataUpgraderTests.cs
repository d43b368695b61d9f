using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using GallaTor.Data;
using Lordaren.Core.Data;
using Stubs.SqlServer;
using Xunit;

namespace Lordaren.Ede.Data.Tests
{
    public class EdeDataUpgraderTests
    {
        private readonly SqlServerStandInConnection server = new SqlServerStandInConnection();

        /// <summary>
        /// Neighbour versions high enough for every migration. EdeNew has no entry, so it starts at
        /// version 0.
        /// </summary>
        private readonly VersionDbDictionary versions = new VersionDbDictionary
        {
            [LordarenDatabases.InfraElevage] = 13,
            [LordarenDatabases.Elevage] = 19,
            [LordarenDatabases.ArsoeIpg] = 20,
            [LordarenDatabases.ArsoeIpg2] = 5,
            [LordarenDatabases.ArsoePerf] = 2,
            [LordarenDatabases.ArsoeCpb] = 5,
            [LordarenDatabases.BelterexPerf] = 8,
        };

        private Task UpgradeAsync()
        {
            var connectionStrings = Enum.GetValues<LordarenDatabases>()
                .ToDictionary(database => (Enum)database, database => $"Data Source=localhost;Initial Catalog=Lordaren_{database}");
            var services = new ServiceContainer();
            services.AddService(typeof(DBStore), new DBStore(connectionStrings, server));
            return new EdeDataUpgrader(versions, services).UpgradeAsync();
        }

        [Fact]
        public async Task UpgradesANewDatabaseToVersion44()
        {
            await UpgradeAsync();

            Assert.Equal(44, versions[LordarenDatabases.EdeNew]);
            Assert.Equal("CREATE USER gestipg_v5 FOR LOGIN [gestipg_v5] WITH DEFAULT_SCHEMA = dbo;", server.Batches[0]);
            Assert.Contains("CREATE SYNONYM [remote].[auth_APPLICATIONS] FOR [Lordaren_InfraElevage].[auth].[APPLICATIONS]", server.Batches);
            Assert.StartsWith("ALTER VIEW arsoe.ANRG", server.Batches[^1]);
            // Split()[2] takes the name after CREATE VIEW: "CREATE VIEW arsoe.X AS" gives
            // "arsoe.X".
            var views = server.Batches.Where(sql => sql.StartsWith("CREATE VIEW ")).Select(sql => sql.Split()[2]).ToList();
            Assert.DoesNotContain(server.Batches, sql => views.Any(view => sql.Contains($"TRUNCATE TABLE {view};")));
        }

        [Fact]
        public async Task RunsOnlyTheMigrationsAboveTheDatabaseVersion()
        {
            // At 42, only the migrations targeting 43 and 44 run, and together they must send
            // exactly two batches.
            versions[LordarenDatabases.EdeNew] = 42;

            await UpgradeAsync();

            Assert.Equal(44, versions[LordarenDatabases.EdeNew]);
            Assert.Collection(server.Batches,
                sql => Assert.StartsWith("CREATE PROCEDURE arsoe.sp_getcol_BOV_VeauxSoumisCPB", sql),
                sql => Assert.StartsWith("ALTER VIEW arsoe.ANRG", sql));
        }

        [Fact]
        public async Task StopsWhereANeighborDatabaseIsTooOld()
        {
            // Migrate0002To0003 needs Elevage at 5. The check throws before that migration sends
            // anything, so EdeNew stays at 2, the target of the last migration that finished.
            versions[LordarenDatabases.Elevage] = 3;

            var error = await Assert.ThrowsAsync<InvalidOperationException>(UpgradeAsync);

            Assert.Equal("Migrate0002To0003 needs Elevage at version 5 or later, but it is at version 3.", error.Message);
            Assert.Equal(2, versions[LordarenDatabases.EdeNew]);
        }
    }
}
