/*
 * Replaces the fixed db_datareader and db_datawriter memberships of three database principals with
 * two custom roles whose rights are granted per schema. Roles are created first, then granted
 * rights, and only then are members moved, since ALTER ROLE ADD MEMBER needs the role to exist.
 */
using System;

using GallaTor.Data.SqlServer;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0034To0035 : BaseSqlServerDapperUpdater
    {
        public Migrate0034To0035(IServiceProvider serviceProvider)
            : base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
        {
        }

        protected override void FillSqlCommands()
        {
            // CREATE ROLE fails if the role already exists, so this migration expects a database
            // that has neither role.
            this.Enqueue("CREATE ROLE r_ReadData");
            this.Enqueue("CREATE ROLE r_ManageData");

            // Unlike db_datareader, which covers every schema, these grants cover only the nine
            // listed schemas, so a schema added later needs its own grant to both roles.
            this.Enqueue("GRANT SELECT ON SCHEMA::[arsoe] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[dbo] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[ede] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[gds] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[progs] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[ref] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[remote] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[sesam] TO r_ReadData");
            this.Enqueue("GRANT SELECT ON SCHEMA::[stats] TO r_ReadData");

            // r_ManageData adds writes and EXECUTE, so its members can run procedures such as
            // those in ede; the fixed db_datawriter role does not give EXECUTE.
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[arsoe] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[dbo] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[ede] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[gds] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[progs] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[ref] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[remote] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[sesam] TO r_ManageData");
            this.Enqueue("GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[stats] TO r_ManageData");

            // The first principal moves from the fixed read and write roles to r_ManageData; the
            // other two keep read-only access through r_ReadData.
            this.Enqueue("ALTER ROLE db_datareader DROP MEMBER gestipg_v5;");
            this.Enqueue("ALTER ROLE db_datawriter DROP MEMBER gestipg_v5;");
            this.Enqueue("ALTER ROLE r_ManageData ADD MEMBER gestipg_v5;");

            this.Enqueue("ALTER ROLE db_datareader DROP MEMBER elevageAlsace;");
            this.Enqueue("ALTER ROLE r_ReadData ADD MEMBER elevageAlsace;");

            this.Enqueue("ALTER ROLE db_datareader DROP MEMBER gdsAlsace;");
            this.Enqueue("ALTER ROLE r_ReadData ADD MEMBER gdsAlsace;");
        }
    }
}
