/*
 * Adds a synonym to the Elevage database and a stored procedure in the stats schema that writes
 * through that synonym, as one step in the EdeNew migration sequence. The constructor states that
 * Elevage must be at version 9 or later. FillSqlCommands queues the synonym first and the
 * procedure second, so the name the procedure uses is created ahead of it. The procedure inserts,
 * updates or deletes one anomaly row in the remote table, depending on a one-letter mode.
 */
using System;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0041To0042 : BaseSqlServerDapperUpdater
    {
        public Migrate0041To0042(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // The procedure reaches a table in the Elevage database through the synonym, so this
            // migration declares that it needs that database at version 9.
            this.AddNeighborDbRequirement(LordarenDatabases.Elevage, 9);
        }

        protected override void FillSqlCommands()
        {
            // Order matters here: the synonym that the procedure's SQL names must be queued before
            // the procedure.
            this.Create_Remotes();
            this.Create_Action_ANO_CHEP_OCTAGRI();
        }

        private void Create_Remotes()
        {
            // The database name is looked up at run time rather than fixed in the SQL, so the
            // synonym points at whatever physical name the Elevage database has in this
            // deployment.
            string elevageDb = this.DBStore.DatabaseName(LordarenDatabases.Elevage);
            // The procedure below refers to remote.ipg_ANO_CHEP_OCTAGRI, which matches the schema,
            // prefix and table passed here.
            this.EnqueueCreateSynonym("remote", elevageDb, "ipg", "ANO_CHEP_OCTAGRI");
        }

        private void Create_Action_ANO_CHEP_OCTAGRI()
        {
            // The three IF blocks are independent, so at most one runs: 'I' inserts every column,
            // while 'U' and 'D' find the row by Cheptel, CodeEntOctagri and Synchro. Any other
            // @MODE value leaves the table unchanged. For example, @MODE='U' with Cheptel 'A',
            // CodeEntOctagri 'B' and Synchro 1 rewrites only the other five columns of the row
            // that matches those three keys. If no row matches, nothing is changed and no error is
            // raised.
            this.EnqueueWithInfo
                (
                    "CREATE PROCEDURE stats.Action_ANO_CHEP_OCTAGRI" + Environment.NewLine +
                    "       @MODE char(1)," + Environment.NewLine +

                    "       @Cheptel char(8)," + Environment.NewLine +
                    "       @CodeEntOctagri char(10)," + Environment.NewLine +
                    "       @IdEntOctagri varchar(16)," + Environment.NewLine +
                    "       @Synchro tinyint," + Environment.NewLine +
                    "       @CodeAnomalie int," + Environment.NewLine +
                    "       @LibelleAnomalie varchar(250)," + Environment.NewLine +
                    "       @DtAnomalie datetime," + Environment.NewLine +
                    "       @Statut char(1)" + Environment.NewLine +
                    "AS" + Environment.NewLine +
                    "BEGIN" + Environment.NewLine +
                    "     IF (@MODE='I')" + Environment.NewLine +
                    "            INSERT INTO remote.ipg_ANO_CHEP_OCTAGRI" + Environment.NewLine +
                    "                   (Cheptel," + Environment.NewLine +
                    "                    CodeEntOctagri," + Environment.NewLine +
                    "                    IdEntOctagri," + Environment.NewLine +
                    "                    Synchro," + Environment.NewLine +
                    "                    CodeAnomalie," + Environment.NewLine +
                    "                    LibelleAnomalie," + Environment.NewLine +
                    "                    DtAnomalie," + Environment.NewLine +
                    "                    Statut)" + Environment.NewLine +
                    "            VALUES" + Environment.NewLine +
                    "                   (@Cheptel," + Environment.NewLine +
                    "                    @CodeEntOctagri," + Environment.NewLine +
                    "                    @IdEntOctagri," + Environment.NewLine +
                    "                    @Synchro," + Environment.NewLine +
                    "                    @CodeAnomalie," + Environment.NewLine +
                    "                    @LibelleAnomalie," + Environment.NewLine +
                    "                    @DtAnomalie," + Environment.NewLine +
                    "                    @Statut);" + Environment.NewLine +
                    Environment.NewLine +
                    "     IF (@MODE='U')" + Environment.NewLine +
                    "            UPDATE remote.ipg_ANO_CHEP_OCTAGRI" + Environment.NewLine +
                    "            SET IdEntOctagri=@IdEntOctagri," + Environment.NewLine +
                    "                CodeAnomalie=@CodeAnomalie," + Environment.NewLine +
                    "                LibelleAnomalie=@LibelleAnomalie," + Environment.NewLine +
                    "                DtAnomalie=@DtAnomalie," + Environment.NewLine +
                    "                Statut=@Statut" + Environment.NewLine +
                    "            WHERE ((Cheptel=@Cheptel) AND (CodeEntOctagri=@CodeEntOctagri) AND (Synchro=@Synchro));" + Environment.NewLine +
                    Environment.NewLine +
                    "     IF (@MODE='D')" + Environment.NewLine +
                    "            DELETE FROM remote.ipg_ANO_CHEP_OCTAGRI" + Environment.NewLine +
                    "            WHERE ((Cheptel=@Cheptel) AND (CodeEntOctagri=@CodeEntOctagri) AND (Synchro=@Synchro));" + Environment.NewLine +
                    Environment.NewLine +
                    "END"
                );
        }
    }
}
