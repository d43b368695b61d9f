/*
 * Exposes ten Elevage database views inside EdeNew. A synonym for each object is queued in the
 * remote schema, then a gds view that selects everything through it. FillSqlCommands keeps that
 * order because each view names remote.gds_<object>, which must resolve when the view is created.
 * The Elevage database name is looked up at run time rather than written into the SQL.
 */
using System;

using GallaTor.Data.SqlServer;

using Dapper;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0032To0033 : BaseSqlServerDapperUpdater
    {
        public Migrate0032To0033(IServiceProvider serviceProvider)
            : base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
        {
            // Registers a requirement on the Elevage database with the value 17 as given; every
            // synonym below points into that database.
            this.AddNeighborDbRequirement(Core.Data.LordarenDatabases.Elevage, 17);
        }

        protected override void FillSqlCommands()
        {
            Create_Remotes();

            Create_Views();
        }

        private void Create_Remotes()
        {
            // The views below refer to each synonym as remote.gds_ plus the object name, so adding
            // an object means adding a synonym here and a matching view.
            string elevageDbName = this.DBStore.DatabaseName(Core.Data.LordarenDatabases.Elevage);

            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_ARTICLE");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_BORDEREAU");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_COTISATION");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_COTISATION_ACTIVES");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_REPARTITION_ARTICLES_COTIS_NB");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_REPARTITION_ARTICLES_COTIS_TotalHT");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_REPARTITION_ARTICLES_COTIS_TotalTTC");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_REPARTITION_ARTICLES_COTIS_TotalTVA");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_FAC_TARIF");
            this.EnqueueCreateSynonym("remote", elevageDbName, "gds", "V_LIAISON_FACTURE_BORDEREAU");
        }

        private void Create_Views()
        {
            // SQL Server requires CREATE VIEW to start its batch, so each view is a separate
            // command. SELECT * fixes the column list at creation, so remote columns added later
            // stay hidden until the view is refreshed.
            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_ARTICLE
AS
  SELECT *
  FROM remote.gds_V_FAC_ARTICLE;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_BORDEREAU
AS
  SELECT *
  FROM remote.gds_V_FAC_BORDEREAU;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_COTISATION
AS
  SELECT *
  FROM remote.gds_V_FAC_COTISATION;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_COTISATION_ACTIVES
AS
  SELECT *
  FROM remote.gds_V_FAC_COTISATION_ACTIVES;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_REPARTITION_ARTICLES_COTIS_NB
AS
  SELECT *
  FROM remote.gds_V_FAC_REPARTITION_ARTICLES_COTIS_NB;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_REPARTITION_ARTICLES_COTIS_TotalHT
AS
  SELECT *
  FROM remote.gds_V_FAC_REPARTITION_ARTICLES_COTIS_TotalHT;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_REPARTITION_ARTICLES_COTIS_TotalTTC
AS
  SELECT *
  FROM remote.gds_V_FAC_REPARTITION_ARTICLES_COTIS_TotalTTC;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_REPARTITION_ARTICLES_COTIS_TotalTVA
AS
  SELECT *
  FROM remote.gds_V_FAC_REPARTITION_ARTICLES_COTIS_TotalTVA;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_FAC_TARIF
AS
  SELECT *
  FROM remote.gds_V_FAC_TARIF;");

            this.EnqueueWithInfo($@"CREATE VIEW gds.V_LIAISON_FACTURE_BORDEREAU
AS
  SELECT *
  FROM remote.gds_V_LIAISON_FACTURE_BORDEREAU;");
        }
    }
}
