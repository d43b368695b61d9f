// Example host: upgrades the EDE database, on the SQL Server stand-in of stubs/, from the versions
// given as arguments, one Name=version each (a database not named is at version 0).
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GallaTor.Data;
using Lordaren.Core.Data;
using Lordaren.Ede.Data;
using Stubs.SqlServer;

var versions = new VersionDbDictionary();
foreach (var argument in args)
{
    var parts = argument.Split('=');
    versions[Enum.Parse<LordarenDatabases>(parts[0])] = int.Parse(parts[1]);
}
var connectionStrings = Enum.GetValues<LordarenDatabases>()
    .ToDictionary(database => (Enum)database, database => $"Data Source=localhost;Initial Catalog=Lordaren_{database};Integrated Security=true");
var server = new SqlServerStandInConnection();
var services = new ServiceContainer();
services.AddService(typeof(DBStore), new DBStore(connectionStrings, server));
try
{
    await new EdeDataUpgrader(versions, services).UpgradeAsync();
}
catch (InvalidOperationException error)
{
    Console.Error.WriteLine(error.Message);
    Console.WriteLine($"EdeNew is at version {versions.GetValueOrDefault(LordarenDatabases.EdeNew)}.");
    return 1;
}
Console.WriteLine($"EdeNew is at version {versions[LordarenDatabases.EdeNew]}; the server received {server.Batches.Count} batches.");
return 0;
