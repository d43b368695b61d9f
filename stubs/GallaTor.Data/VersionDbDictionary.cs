// Stand-in for GallaTor.Data.VersionDbDictionary (GallaTor framework, served by no registry).
using System;
using System.Collections.Generic;

namespace GallaTor.Data
{
    /// <summary>
    /// The version that each database is at, keyed by the database's enum value.
    /// A database that has no entry is at version 0.
    /// </summary>
    public class VersionDbDictionary : Dictionary<Enum, int>
    {
    }
}
