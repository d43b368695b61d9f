/*
 * Enqueues the SQL that lets the EdeNew database read sesam reference data held in the Elevage
 * database. Synonyms in the remote schema are queued first, then the sesam schema, and then four
 * pass-through SELECT * views in that schema, each reading one remote.sesam_<name> object. No
 * procedures are created here.
 */
using System;
using Lordaren.Core.Data;
using GallaTor.Data;
using GallaTor.Core.Extensions.DataStructures;
using GallaTor.Data.SqlServer;
using GallaTor.Data.Comparison;
using Dapper;
using System.Data.SqlClient;

namespace Lordaren.Ede.Data.Migrations
{
    /// <summary>
    /// Updater bound to LordarenDatabases.EdeNew through the base constructor. It only queues
    /// synonym, schema and view commands.
    /// </summary>
    internal class Migrate0025To0026 : BaseSqlServerDapperUpdater
    {
        public Migrate0025To0026(IServiceProvider serviceProvider) : base( LordarenDatabases.EdeNew, serviceProvider )
        {
            // Registers Elevage as a neighbor database with the argument 7. The synonyms in
            // Create_Remotes resolve into it.
            AddNeighborDbRequirement(LordarenDatabases.Elevage, 7);
        }

        /// <summary>
        /// The sesam schema is queued after the synonyms and before the views, because every CREATE
        /// VIEW below targets that schema.
        /// </summary>
        protected override void FillSqlCommands()
        {
            Create_Remotes();
            EnqueueCreateSchema("sesam", "dbo");
            Create_SESAM_REF_CAUSE_SORTIE_UL();
            Create_SESAM_REF_ELEVAGES();
            Create_SESAM_REF_RACE();
            Create_Views();
        }

        private void Create_Remotes()
        {
            // The name comes from DBStore at run time, so the synonyms follow the configured name
            // of the Elevage database.
            string elevageDb = DBStore.DatabaseName(LordarenDatabases.Elevage);
            // Four synonyms are queued, one for each view created below. The pairing of sesam with
            // the object name matches the remote.sesam_<name> sources those views read.
            EnqueueCreateSynonym("remote", elevageDb, "sesam", "SESAM_REF_CAUSE_SORTIE_UL");
            EnqueueCreateSynonym("remote", elevageDb, "sesam", "SESAM_REF_ELEVAGES");
            EnqueueCreateSynonym("remote", elevageDb, "sesam", "SESAM_REF_RACE");
            EnqueueCreateSynonym("remote", elevageDb, "sesam", "V_SESAM_BASIC_DATA");
        }

        private void Create_SESAM_REF_CAUSE_SORTIE_UL()
        {
            // Pass-through view whose columns follow the remote object.
            EnqueueWithInfo( "CREATE VIEW sesam.SESAM_REF_CAUSE_SORTIE_UL" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.sesam_SESAM_REF_CAUSE_SORTIE_UL;");
        }

        private void Create_SESAM_REF_ELEVAGES()
        {
            EnqueueWithInfo( "CREATE VIEW sesam.SESAM_REF_ELEVAGES" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.sesam_SESAM_REF_ELEVAGES;");
        }

        private void Create_SESAM_REF_RACE()
        {
            EnqueueWithInfo( "CREATE VIEW sesam.SESAM_REF_RACE" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.sesam_SESAM_REF_RACE;");
        }

        /// <summary>
        /// Queues the view over V_SESAM_BASIC_DATA, whose synonym is the fourth one queued in
        /// Create_Remotes.
        /// </summary>
        private void Create_Views()
        {
            EnqueueWithInfo( "CREATE VIEW sesam.V_SESAM_BASIC_DATA" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.sesam_V_SESAM_BASIC_DATA;");
        }
    }
}
