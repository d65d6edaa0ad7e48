/*
 * SQLite helper methods used by the data layer. Every connection points at pinflux2.db in the
 * application data folder and is opened before it is handed out. The overloads differ in who owns
 * the connection. Those taking only a query open, use and dispose their own connection, and some
 * wrap the statement in a committed transaction. Those taking a connection use the caller's, and
 * the ExecuteScalar forms close it afterwards. Parameters are bound by name from a dictionary;
 * DateTime values are bound as DbType.Date, and null values become "" in the overloads that check
 * for them.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;

namespace PinFlux
{
    public class DBManager
    {
        private static string GetConnectionString()
        {
            string dbPath = Globals.GetAppDataPath() + @"\pinflux2.db";
            // The journal, cache, page size and sync settings are written into the connection
            // string, so they apply to every connection built here.
            return "Data Source = " + dbPath + "; " + "Version = 3;" + "Journal Mode=WAL; " +
                                                            "Cache Size=20000; " +
                                                            "Page Size=32768; " +
                                                            "Synchronous=Off;";
        }

        /// <summary>
        /// Returns an already opened connection that the caller must dispose. A missing folder or
        /// locked file throws from Open here.
        /// </summary>
        public static SQLiteConnection GetConnection()
        {
            SQLiteConnection connection = new SQLiteConnection(GetConnectionString());

            connection.Open();
            return connection;
        }

        /// <summary>
        /// The reader needs the connection to stay open while rows are read, so the caller closes
        /// it afterwards. param must not be null, since it is enumerated without a check.
        /// </summary>
        public static SQLiteDataReader GetReader(string sql, SQLiteConnection cnn, Dictionary<string, object> param)
        {
            SQLiteCommand cmd = GetCommand(sql, cnn);
            foreach (KeyValuePair<string, object> p in param)
            {
                if (p.Value is DateTime)
                {
                    cmd.Parameters.Add(p.Key, DbType.Date);
                    cmd.Parameters[p.Key].Value = p.Value;
                }
                else
                {
                    cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
            }
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Same as the three-argument overload with no parameters bound.
        /// </summary>
        public static SQLiteCommand GetCommand(string query, SQLiteConnection cnn)
        {
            return GetCommand(query, cnn, null);
        }

        /// <summary>
        /// Runs one statement on its own connection inside a transaction and returns the affected
        /// row count. If execution throws, Commit is never reached and disposing the connection
        /// leaves the change uncommitted.
        /// </summary>
        public static int ExecuteNonQuery(string query, Dictionary<string, object> param)
        {
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                SQLiteTransaction transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;
                if (param != null && param.Count > 0)
                {
                    foreach (KeyValuePair<string, object> p in param)
                    {

                        if (p.Value is DateTime)
                        {
                            cmd.Parameters.Add(p.Key, DbType.Date);
                            cmd.Parameters[p.Key].Value = p.Value;
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                        }


                    }
                }
                int i = cmd.ExecuteNonQuery();

                transaction.Commit();
                conn.Close();

                return i;
            }
        }
        /// <summary>
        /// Opens its own connection from GetConnection and runs without an explicit transaction.
        /// Null parameter values are stored as empty strings, and DateTime values are bound as
        /// DbType.Date.
        /// </summary>
        public static int ExecuteNonQuery(string connectionstring, string query, Dictionary<string, object> param)
        {
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                if (param != null && param.Count > 0)
                {
                    foreach (KeyValuePair<string, object> p in param)
                    {
                        if (p.Value != null)
                        {
                            if (p.Value.GetType() == typeof(DateTime))
                            {
                                cmd.Parameters.Add(p.Key, DbType.Date);
                                cmd.Parameters[p.Key].Value = p.Value;
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue(p.Key, p.Value);
                            }
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(p.Key, "");
                        }
                    }
                }

                int i = cmd.ExecuteNonQuery();

                conn.Close();

                return i;
            }
        }

        /// <summary>
        /// Runs on the caller's connection and leaves it open; null parameter values become empty
        /// strings.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteConnection cnn, string query, Dictionary<string, object> param)
        {
            SQLiteCommand cmd = new SQLiteCommand(query, cnn);
            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value != null)
                    {
                        if (p.Value.GetType() == typeof(DateTime))
                        {
                            cmd.Parameters.Add(p.Key, DbType.Date);
                            cmd.Parameters[p.Key].Value = p.Value;
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                        }
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(p.Key, "");
                    }
                }
            }
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs inside the caller's transaction, then closes the caller's connection. Any later
        /// command on it, including a commit through trans, must account for that.
        /// </summary>
        public static object ExecuteScalar(SQLiteConnection cnn, string query, Dictionary<string, object> param, SQLiteTransaction trans)
        {
            SQLiteCommand cmd = new SQLiteCommand(query, cnn, trans);
            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }
                }
            }
            var value = cmd.ExecuteScalar();
            cnn.Close();
            return value;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows, and closes
        /// the caller's connection afterwards.
        /// </summary>
        public static object ExecuteScalar(SQLiteConnection cnn, string query, Dictionary<string, object> param)
        {
            SQLiteCommand cmd = new SQLiteCommand(query, cnn);
            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }
                }
            }
            var value = cmd.ExecuteScalar();
            cnn.Close();
            return value;
        }

        /// <summary>
        /// Opens its own connection and transaction for a single unparameterised scalar query and
        /// commits before returning.
        /// </summary>
        public static object ExecuteScalar(string query)
        {
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                SQLiteTransaction transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;
                object value = cmd.ExecuteScalar();

                transaction.Commit();
                conn.Close();

                return value;
            }
        }

        /// <summary>
        /// Parameterised form of the self-contained scalar query; the transaction is committed only
        /// after the value has been read.
        /// </summary>
        public static object ExecuteScalar(string query, Dictionary<string, object> param)
        {
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                SQLiteTransaction transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;
                if (param != null && param.Count > 0)
                {
                    foreach (KeyValuePair<string, object> p in param)
                    {
                        if (p.Value is DateTime)
                        {
                            cmd.Parameters.Add(p.Key, DbType.Date);
                            cmd.Parameters[p.Key].Value = p.Value;
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                        }
                    }
                }
                object value = cmd.ExecuteScalar();

                transaction.Commit();
                conn.Close();

                return value;
            }
        }

        /// <summary>
        /// Builds the command on the given connection without running it; the caller executes and
        /// disposes it.
        /// </summary>
        public static SQLiteCommand GetCommand(string query, SQLiteConnection cnn, Dictionary<string, object> param)
        {
            SQLiteCommand cmd = new SQLiteCommand(query, cnn);

            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }
                }
            }
            return cmd;
        }
    }
}
