// Stand-in for SQLite4Unity3d's SQLiteConnection: a thin adapter handing on to sqlite-net-pcl.
using System;
using System.Collections.Generic;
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
        /// Looks the row up by the property marked with SQLite4Unity3d's PrimaryKey (or sqlite-net's
        /// own); null when there is no such row.
        /// </summary>
        public T Find<T>(object pk) where T : new()
        {
            PropertyInfo key = FindKeyProperty(typeof(T));
            if (key == null)
            {
                return connection.Find<T>(pk);
            }
            TableMapping mapping = connection.GetMapping<T>();
            TableMapping.Column column = mapping.FindColumnWithPropertyName(key.Name);
            string query = "select * from \"" + mapping.TableName + "\" where \"" + column.Name + "\" = ? limit 1";
            List<T> rows = connection.Query<T>(query, pk);
            return rows.Count > 0 ? rows[0] : default;
        }

        public TableMapping GetMapping<T>()
        {
            return connection.GetMapping<T>();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private static PropertyInfo FindKeyProperty(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.IsDefined(typeof(PrimaryKeyAttribute), true))
                {
                    return property;
                }
            }
            return null;
        }
    }
}
