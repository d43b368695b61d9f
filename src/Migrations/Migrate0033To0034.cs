/*
 * Adds three objects from the Elevage ipg schema to EdeNew as synonyms in remote, wraps each in an
 * ede view, then queues two ede procedures. Synonyms come before the views that select through
 * them. The first procedure reads two of those views; the second reads arsoe tables.
 */
using System;

using GallaTor.Data.SqlServer;

using Dapper;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0033To0034 : BaseSqlServerDapperUpdater
    {
        public Migrate0033To0034(IServiceProvider serviceProvider)
            : base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
        {
            // Requires the Elevage database with the value 19 as given, for the synonyms queued
            // below.
            this.AddNeighborDbRequirement(Core.Data.LordarenDatabases.Elevage, 19);
        }

        protected override void FillSqlCommands()
        {
            Create_Remotes();

            Create_Views();

            Create_Procedures();
        }

        private void Create_Remotes()
        {
            string elevageDbName = this.DBStore.DatabaseName(Core.Data.LordarenDatabases.Elevage);

            this.EnqueueCreateSynonym("remote", elevageDbName, "ipg", "ECOSCP_ADHERENTS");
            this.EnqueueCreateSynonym("remote", elevageDbName, "ipg", "ECOSCP_CONSEILLERS");
            this.EnqueueCreateSynonym("remote", elevageDbName, "ipg", "ECOSCP_ADH_CONS");
        }

        private void Create_Views()
        {
            this.EnqueueWithInfo($@"CREATE VIEW ede.ECOSCP_ADHERENTS
AS
  SELECT *
  FROM remote.ipg_ECOSCP_ADHERENTS;");

            this.EnqueueWithInfo($@"CREATE VIEW ede.ECOSCP_CONSEILLERS
AS
  SELECT *
  FROM remote.ipg_ECOSCP_CONSEILLERS;");

            this.EnqueueWithInfo($@"CREATE VIEW ede.ECOSCP_ADH_CONS
AS
  SELECT *
  FROM remote.ipg_ECOSCP_ADH_CONS;");
        }

        private void Create_Procedures()
        {
            // Returns NumCheptel and DateCloture for adherents with a link covering @DtRech:
            // DateDebut on or before it, and DateFin null or on or after it. A link ending the day
            // before is excluded, and two covering links for one adherent give two rows.
            this.EnqueueWithInfo($@"CREATE PROCEDURE ede.sp_ECOSCP_Adherents
	@DtRech datetime
AS
BEGIN

	SELECT ad.NumCheptel,
    	   ad.DateCloture
    FROM ede.ECOSCP_ADH_CONS ac
    INNER JOIN ede.ECOSCP_ADHERENTS ad ON ac.NumAdherent = ad.NumAdherent
  	WHERE (ac.DateDebut<=@DtRech) AND ((ac.DateFin IS NULL) OR (ac.DateFin>=@DtRech));

END");

            // Lists movements of @Cheptel that overlap the range: entered by @ToDate, and either
            // still present or left on or after @FromDate. Rows are sorted by animal then entry,
            // and @ToDate is echoed as DtCloture on each row.
            this.EnqueueWithInfo($@"CREATE PROCEDURE ede.sp_ECOSCP_ExtractPeriode
	@Cheptel char(8),
    @FromDate datetime,
    @ToDate datetime
AS
BEGIN

	SELECT b.CpBovin,
           m.Cheptel AS CHEPTEL,
           m.Bovin AS BOVIN,
           b.Sexe AS SEXE,
           b.Race AS RACE,
           b.DtNaissance AS TDNAIS,
           m.TDentree AS TDENTREE,
           m.CauseE AS CAUSEE,
           m.TDsortie AS TDSORTIE,
           m.CauseS AS CAUSES,
           b.Nom AS NOM,
           b.NumMere AS NUMMERE,
           m.DtPremVelage AS TDPREMVEL,
           @ToDate AS DtCloture
  	FROM arsoe.MVT m
    INNER JOIN arsoe.BOV b ON ((m.CpBovin = b.CpBovin) AND (m.Bovin = b.NumBovin))
    WHERE ((m.Cheptel = @Cheptel)
       AND ((m.TDsortie IS NULL) OR (m.TDsortie >= @FromDate))
       AND (m.TDentree <= @ToDate)
          )
    ORDER BY m.Bovin ASC, m.TDentree ASC;

END");
        }
    }
}
