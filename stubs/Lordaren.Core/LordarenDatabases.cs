// Stand-in for Lordaren.Core (Lordaren.Core.Data.LordarenDatabases), which no registry serves:
// only the databases that this project names.
namespace Lordaren.Core.Data
{
    /// <summary>
    /// The Lordaren databases
    /// </summary>
    public enum LordarenDatabases
    {
        /// <summary>The EDE database, upgraded by this project</summary>
        EdeNew,
        /// <summary>The InfraElevage database</summary>
        InfraElevage,
        /// <summary>The Elevage database</summary>
        Elevage,
        /// <summary>The ArsoeIpg database</summary>
        ArsoeIpg,
        /// <summary>The ArsoeIpg2 database</summary>
        ArsoeIpg2,
        /// <summary>The ArsoePerf database</summary>
        ArsoePerf,
        /// <summary>The ArsoeCpb database</summary>
        ArsoeCpb,
        /// <summary>The BelterexPerf database</summary>
        BelterexPerf,
    }
}
