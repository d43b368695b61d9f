/*
 * Replaces arsoe.sp_getcol_MVT_GroupeAge, which lists MVT rows for one CpCheptel/Cheptel pair that
 * are present on @DtTraitement and fall in an age band. It has optional filters on production
 * type, Sexe and first calving.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
  class Migrate0040To0041 : BaseSqlServerDapperUpdater
  {
    public Migrate0040To0041(IServiceProvider serviceProvider)
      : base(LordarenDatabases.EdeNew,
             serviceProvider)
    {
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 20);
    }//Constructor

    protected override void FillSqlCommands()
    {
      // For the birth window, @AgeMin=6 and @AgeMax=12 accept births from one day after the point
      // 12 months before @DtTraitement up to exactly 6 months before, both ends inclusive under
      // BETWEEN. @TypeProd=0 turns off the production filter. @Sexe is matched with LIKE, so '%'
      // accepts any value.
      EnqueueWithInfo(@"ALTER PROCEDURE arsoe.sp_getcol_MVT_GroupeAge
       @CpCheptel CHAR(2),
       @Cheptel CHAR(8),
       @DtTraitement DATETIME,
       @TypeProd TINYINT,
       @Sexe CHAR(1),
       @EstVache BIT,
       @AgeMin INT,
       @AgeMax INT
AS
BEGIN

  DECLARE @DtNaisMin DATETIME;
  DECLARE @DtNaisMax DATETIME;

  SET @DtNaisMin=DATEADD(d, 1, DATEADD(m,@AgeMax*-1,@DtTraitement));
  SET @DtNaisMax=DATEADD(m,@AgeMin*-1,@DtTraitement);

  SELECT mv.*
  FROM arsoe.MVT mv INNER JOIN ref.V_RACE ra ON mv.Race = ra.CORABO
  WHERE (mv.TDentree<=@DtTraitement) AND (mv.TDsortie IS NULL OR mv.TDsortie>@DtTraitement)
    AND ((ra.TypeProduction=@TypeProd) OR (@TypeProd=0))
    AND (mv.Sexe LIKE @Sexe)
    AND (mv.TDNais BETWEEN @DtNaisMin AND @DtNaisMax)
    AND (
         (((mv.DtPremVelage IS NULL) OR (mv.DtPremVelage>@DtTraitement)) AND (@EstVache=0))
          OR
         ((mv.DtPremVelage<=@DtTraitement) AND (@EstVache=1))
        )
    AND ((mv.CpCheptel=@CpCheptel) AND (mv.Cheptel=@Cheptel));

END");
    }//FillSqlCommands
  }//Class Migrate0040To0041
}
