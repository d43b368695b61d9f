/*
 * Redefines progs.AUTH_PROFILS over remote.auth_ROLES, exposing Id, ApplicationId and Code as
 * IdProfil, CdApplication and NomProfil; ALTER VIEW keeps the view's existing permissions.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
  class Migrate0039To0040 : BaseSqlServerDapperUpdater
  {
    public Migrate0039To0040(IServiceProvider serviceProvider)
      : base(LordarenDatabases.EdeNew,
             serviceProvider)
    {
    }//Constructor

    protected override void FillSqlCommands()
    {
      EnqueueWithInfo(@"ALTER VIEW progs.AUTH_PROFILS
AS
  SELECT Id AS IdProfil,
         ApplicationId AS CdApplication,
         Code AS NomProfil,
         Description
  FROM remote.auth_ROLES;");
    }//FillSqlCommands
  }//Class Migrate0039To0040
}
