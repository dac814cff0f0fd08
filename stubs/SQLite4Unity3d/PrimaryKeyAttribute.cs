// Stand-in for SQLite4Unity3d's PrimaryKey attribute; SQLiteConnection.Find maps it onto the key column.
using System;

namespace SQLite4Unity3d
{
    /// <summary>
    /// sqlite-net recognises only its own attribute type, not derived ones, so this is a plain
    /// attribute that the adapter's Find reads itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }
}
