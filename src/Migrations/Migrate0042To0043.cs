/*
 * Creates a stored procedure in the arsoe schema that lists the full BOV rows for calves born to
 * one breeder between two dates. A calf is kept if its GEN row has a non-null IndEcbCert or if it
 * has at least one RFI row whose CodRfi is not '02' or 'CI'. Like the previous migration, it
 * declares that Elevage must be at version 9.
 */
using System;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0042To0043 : BaseSqlServerDapperUpdater
    {
        public Migrate0042To0043(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            this.AddNeighborDbRequirement(LordarenDatabases.Elevage, 9);
        }

        protected override void FillSqlCommands()
        {
            // Both joins are LEFT joins, so a calf with no GEN or RFI row stays in the grouping.
            // COUNT(r.CodRfi) counts only matched refusals, which means the HAVING clause drops
            // calves that have neither. BETWEEN includes both @DtDeb and @DtFin. TOP(1000) with
            // ORDER BY keeps the 1000 lowest NumBovin values. The outer join brings back every BOV
            // column for those keys.
            this.EnqueueWithInfo
                (
                "CREATE PROCEDURE arsoe.sp_getcol_BOV_VeauxSoumisCPB" + Environment.NewLine +
                "    @Cheptel varchar(8)," + Environment.NewLine +
                "    @DtDeb date," + Environment.NewLine +
                "    @DtFin date" + Environment.NewLine +
                "AS" + Environment.NewLine +
                "BEGIN" + Environment.NewLine +
                Environment.NewLine +
                "  WITH VxCPB" + Environment.NewLine +
                "  AS (SELECT TOP(1000)" + Environment.NewLine +
                "             b.CpBovin," + Environment.NewLine +
                "             b.NumBovin," + Environment.NewLine +
                "             b.Race," + Environment.NewLine +
                "             g.IndEcbCert," + Environment.NewLine +
                "             COUNT(r.CodRfi) AS NbRefus" + Environment.NewLine +
                "      FROM arsoe.BOV b" + Environment.NewLine +
                "      LEFT JOIN arsoe.GEN g ON ((b.CpBovin = g.CPBovin) AND (b.NumBovin = g.Bovin))" + Environment.NewLine +
                "      LEFT JOIN (SELECT *" + Environment.NewLine +
                "                 FROM arsoe.RFI" + Environment.NewLine +
                "                 WHERE CodRfi NOT IN('02', 'CI')) r ON ((b.CpBovin = r.CpBovin) AND (b.NumBovin = r.Bovin))" + Environment.NewLine +
                "      WHERE ((b.NumNaisseur = @Cheptel) AND (b.DtNaissance BETWEEN @DtDeb AND @DtFin))" + Environment.NewLine +
                "      GROUP BY b.CpBovin, b.NumBovin, b.Race, g.IndEcbCert" + Environment.NewLine +
                "      HAVING ((g.IndEcbCert IS NOT NULL) OR (COUNT(r.CodRfi) > 0))" + Environment.NewLine +
                "      ORDER BY b.NumBovin ASC" + Environment.NewLine +
                "      )" + Environment.NewLine +
                Environment.NewLine +
                "  SELECT b.*" + Environment.NewLine +
                "  FROM arsoe.BOV b" + Environment.NewLine +
                "  INNER JOIN VxCPB vx ON ((vx.CpBovin = b.CpBovin) AND (vx.NumBovin = b.NumBovin));" + Environment.NewLine +
                Environment.NewLine +
                "END"
                );
        }
    }
}
