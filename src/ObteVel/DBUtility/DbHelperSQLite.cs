/*
 * Runs SQL against the SQLite database named by the ObteVel connection string. An instance owns
 * one open connection and, on request, one serializable transaction that every command it builds
 * joins. Commit must come before Dispose, or the work is rolled back. The static helpers each open
 * a connection, run one statement without a transaction and close it again.
 */
using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace ObteVel.DBUtility
{
    /// <summary>
    /// 数据访问：SQLite（连接串 "ObteVel"）。参数按位置写作 @p0、@p1……
    /// </summary>
    internal sealed class DbHelperSQLite : IDisposable
    {
        private readonly SqliteConnection _conn;
        /// <summary>
        /// Set only by Open(true) and cleared by Commit; while it is non-null, Dispose rolls it
        /// back.
        /// </summary>
        private SqliteTransaction _tran;

        private DbHelperSQLite(bool transaction)
        {
            _conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["ObteVel"].ConnectionString);
            _conn.Open();
            if (transaction)
            {
                _tran = _conn.BeginTransaction(IsolationLevel.Serializable);
            }
        }

        /// <summary>
        /// 打开连接；transaction 为真时开启事务，Commit 之前释放即回滚
        /// </summary>
        public static DbHelperSQLite Open(bool transaction = false)
        {
            return new DbHelperSQLite(transaction);
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            SqliteCommand cmd = _conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = _tran;
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        public DataSet DataSet(string sql, params object[] args)
        {
            DataSet ds = new DataSet();
            using (SqliteCommand cmd = Command(sql, args))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        public DataTable Table(string sql, params object[] args)
        {
            // Only the first result set is answered, so the SQL must return at least one.
            return DataSet(sql, args).Tables[0];
        }

        public int Execute(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            {
                // ExecuteScalar answers the first column of the first row, null when there is no
                // row and DBNull.Value when that cell is NULL.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Needs a transaction from Open(true); clearing the field afterwards keeps Dispose from
        /// rolling back committed work.
        /// </summary>
        public void Commit()
        {
            _tran.Commit();
            _tran = null;
        }

        public void Dispose()
        {
            if (_tran != null)
            {
                _tran.Rollback();
            }
            _conn.Dispose();
        }

        public static DataSet Query(string sql, params object[] args)
        {
            using (DbHelperSQLite db = Open())
            {
                return db.DataSet(sql, args);
            }
        }

        public static int ExecuteSql(string sql, params object[] args)
        {
            using (DbHelperSQLite db = Open())
            {
                return db.Execute(sql, args);
            }
        }

        public static object GetSingle(string sql, params object[] args)
        {
            using (DbHelperSQLite db = Open())
            {
                return db.Scalar(sql, args);
            }
        }

        /// <summary>
        /// 当前时间，库中统一的文本格式
        /// </summary>
        public static string Now()
        {
            // Fixed-width, zero-padded local time, so stored texts sort in time order.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
