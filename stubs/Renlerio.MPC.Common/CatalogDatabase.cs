// Stand-in for the platform's catalog database: SQLite in memory, made on first use from catalog.sql.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Renlerio.MPC.Common
{
    public static class CatalogDatabase
    {
        private static readonly object gate = new object();
        private static SqliteConnection connection;

        /// <summary>Runs the work on the one connection, under the lock.</summary>
        public static T Use<T>(Func<SqliteConnection, T> work)
        {
            lock (gate)
            {
                if (connection == null)
                {
                    var opened = new SqliteConnection("Data Source=:memory:");
                    opened.Open();
                    using (var reader = new StreamReader(typeof(CatalogDatabase).Assembly.GetManifestResourceStream("catalog.sql")))
                    using (var command = new SqliteCommand(reader.ReadToEnd(), opened))
                        command.ExecuteNonQuery();
                    connection = opened;
                }
                return work(connection);
            }
        }

        /// <summary>The rows of a query whose values are bound as @p0, @p1, ...</summary>
        public static List<object[]> Rows(string sql, params object[] values)
        {
            return Use(db =>
            {
                var rows = new List<object[]>();
                using (var command = Command(db, sql, values))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                return rows;
            });
        }

        /// <summary>Runs a statement whose values are bound as @p0, @p1, ...; answers the rows changed.</summary>
        public static int Execute(string sql, params object[] values)
        {
            return Use(db =>
            {
                using (var command = Command(db, sql, values))
                    return command.ExecuteNonQuery();
            });
        }

        private static SqliteCommand Command(SqliteConnection db, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, db);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }
    }
}
