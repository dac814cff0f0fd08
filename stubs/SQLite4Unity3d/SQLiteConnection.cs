// Stand-in for SQLite4Unity3d's SQLiteConnection: a thin adapter handing on to sqlite-net-pcl.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;

namespace SQLite4Unity3d
{
    public class SQLiteConnection : IDisposable
    {
        private readonly SQLite.SQLiteConnection connection;

        /// <summary>
        /// Opens the file read-write, creating it when missing.
        /// </summary>
        public SQLiteConnection(string databasePath)
        {
            connection = new SQLite.SQLiteConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return connection.Table<T>();
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return connection.Query<T>(query, args);
        }

        /// <summary>
        /// Looks the row up by the property marked with SQLite4Unity3d's PrimaryKey; null when
        /// there is no such row.
        /// </summary>
        public T Find<T>(object pk) where T : new()
        {
            TableMapping mapping = connection.GetMapping<T>();
            PropertyInfo key = typeof(T).GetProperties().First(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
            string column = mapping.FindColumnWithPropertyName(key.Name).Name;
            return connection.Query<T>("select * from \"" + mapping.TableName + "\" where \"" + column + "\" = ? limit 1", pk).FirstOrDefault();
        }

        public TableMapping GetMapping<T>()
        {
            return connection.GetMapping<T>();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
