/*
 * Redefines progs.AUTH_DROITAFFECTE so each row joins a remote permission to its resource,
 * renaming columns to the names the view exposes.
 */
using System;

using GallaTor.Data.SqlServer;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0035To0036 : BaseSqlServerDapperUpdater
    {
        public Migrate0035To0036(IServiceProvider serviceProvider)
            : base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
        {
        }

        protected override void FillSqlCommands()
        {
            // ALTER VIEW keeps the existing grants on the view; the inner join leaves out
            // permissions whose RessourceId matches no resource.
            this.EnqueueWithInfo($@"ALTER VIEW progs.AUTH_DROITAFFECTE
AS
  SELECT p.Id AS IdDroitAffecte,
         p.RoleId AS CdProfil,
         r.ApplicationId AS CdApplication,
         r.Code AS CdTypeDroit,
         p.Acces,
         p.Visualisation,
         p.Execution,
         p.Ajout,
         p.Modification,
         p.Suppression
  FROM remote.auth_PERMISSIONS p
  INNER JOIN remote.auth_RESSOURCES r ON (p.RessourceId=r.Id);");
        }
    }
}
