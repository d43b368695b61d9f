using System;
using GallaTor.Core;
using GallaTor.Data;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations;

/// <summary>
/// Classe chargée de migrer la base de 0.0.0.2 vers 0.0.0.3
/// </summary>
/// <seealso cref="Lordaren.Ede.Data.Migrations" />
internal class Migrate0002To0003 : BaseSqlServerDapperUpdater
{
    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="Migrate0002To0003" />.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    public Migrate0002To0003(
        IServiceProvider serviceProvider) : 
        base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
    {
        AddNeighborDbRequirement(LordarenDatabases.Elevage, 5);
    }

    /// <summary>
    /// Collecte la liste des commandes SQL à jouer
    /// </summary>
    protected override void FillSqlCommands()
    {
        Create_Remotes();

        // This creates the local ref schema. The synonym calls also pass "ref", but as the
        // Elevage-side schema, so their names come out as remote.ref_<name> in the remote schema.
        EnqueueCreateSchema("ref");
        Create_INSEE_ARRONDISSEMENT();
        Create_INSEE_CANTON();
        Create_INSEE_COMMUNE();
        Create_INSEE_DEPARTEMENT();
        Create_INSEE_REGION();
        Create_V_INSEE_COMMUNE();
    }

    #region remote

    private void Create_Remotes()
    {
        var dbElevage = DBStore.DatabaseName(LordarenDatabases.Elevage);

        EnqueueCreateSynonym("remote", dbElevage, "ref", "INSEE_ARRONDISSEMENT");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "INSEE_CANTON");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "INSEE_COMMUNE");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "INSEE_DEPARTEMENT");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "INSEE_REGION");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "V_INSEE_COMMUNE");
    }
    #endregion

    #region INSEE_ARRONDISSEMENT

    private void Create_INSEE_ARRONDISSEMENT()
    {
        EnqueueWithInfo(
$@"CREATE VIEW ref.INSEE_ARRONDISSEMENT
AS
  SELECT *
  FROM remote.ref_INSEE_ARRONDISSEMENT;");
    }
    #endregion

    #region INSEE_CANTON

    private void Create_INSEE_CANTON()
    {
        EnqueueWithInfo(
$@"CREATE VIEW ref.INSEE_CANTON
AS
  SELECT *
  FROM remote.ref_INSEE_CANTON;");
    }
    #endregion

    #region INSEE_COMMUNE

    private void Create_INSEE_COMMUNE()
    {
        EnqueueWithInfo(
$@"CREATE VIEW ref.INSEE_COMMUNE
AS
  SELECT *
  FROM remote.ref_INSEE_COMMUNE;");
    }
    #endregion

    #region INSEE_DEPARTEMENT

    private void Create_INSEE_DEPARTEMENT()
    {
        EnqueueWithInfo(
$@"CREATE VIEW ref.INSEE_DEPARTEMENT
AS
  SELECT *
  FROM remote.ref_INSEE_DEPARTEMENT;");
    }
    #endregion

    #region INSEE_REGION

    private void Create_INSEE_REGION()
    {
        EnqueueWithInfo(
$@"CREATE VIEW ref.INSEE_REGION
AS
  SELECT *
  FROM remote.ref_INSEE_REGION;");
    }
    #endregion


    #region V_INSEE_COMMUNE

    private void Create_V_INSEE_COMMUNE()
    {
        // Like the other views here it uses SELECT *, so its column list is fixed at creation and
        // follows remote column changes only after a refresh or recreation.
        EnqueueWithInfo(
$@"CREATE VIEW ref.V_INSEE_COMMUNE
AS
  SELECT *
  FROM remote.ref_V_INSEE_COMMUNE;");
    }
    #endregion
}
