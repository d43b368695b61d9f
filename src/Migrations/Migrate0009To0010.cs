/*
 * Makes one more ArsoeIpg table readable in EdeNew. It enqueues remote synonyms for DAB and
 * V_PASSEPORTS, then an arsoe.DAB view over the DAB synonym, in that order so the view has its
 * synonym to read.
 */
using System;

using GallaTor.Data.SqlServer;

using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
  internal class Migrate0009To0010 : BaseSqlServerDapperUpdater
  {
    public Migrate0009To0010(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider)
    {
      // Same neighbouring database as the previous step, now with the value 5.
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 5);
    }

    protected override void FillSqlCommands()
    {
      Create_Remotes();
      Create_DAB();
    }

    private void Create_Remotes()
    {
      var arsoeDb = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "DAB");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_PASSEPORTS");
    }

    private void Create_DAB()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.DAB
AS
  SELECT *
  FROM remote.arsoe_DAB;");
    }
  }
}
