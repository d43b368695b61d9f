using System;
using System.Data.SqlTypes;
using System.Reflection;
using GallaTor.Data;
using GallaTor.Data.SqlServer;
using Lordaren.Ede.Data.Migrations;

namespace Lordaren.Ede.Data
{
    /// <summary>
    /// Objet responsable de gérer la migration des bases de données de la
    /// base
    /// </summary>
    public class EdeDataUpgrader : BaseSqlServerDapperUpgrader<SqlServerDapperWorker, BaseSqlServerDapperUpdater>
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public EdeDataUpgrader(VersionDbDictionary dbDic, IServiceProvider serviceProvider) 
            : base(Core.Data.LordarenDatabases.EdeNew, serviceProvider, 300, dbDic)
        {
        }

        /// <summary>
        /// Renvoie l'assembly contenant le code de cette classe
        /// </summary>
        /// <returns></returns>
        public override Assembly DefineRunningAssembly()
        {
            // The Migrate updaters for EdeNew are compiled into this same assembly, next to this
            // class, so this is the assembly returned.
            return typeof(EdeDataUpgrader).Assembly;
        }
    }
}
