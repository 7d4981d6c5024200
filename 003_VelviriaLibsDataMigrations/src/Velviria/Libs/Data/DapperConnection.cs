/*
 * Opens a SqlConnection when constructed and returns that same open instance to every
 * GetConnection caller.
 */
using System.Data;
using System.Data.SqlClient;

namespace Velviria.Libs.Data
{
    public class DapperConnection
    {
        private readonly SqlConnection connection;
        public DapperConnection(string cs)
        {
            connection ??= new SqlConnection(cs);
            if (!IsOpen()) connection.Open();
        }
        private bool IsOpen()
        {
            // HasFlag tests only the Open bit, so Open combined with Executing still counts as
            // open.
            return connection is not null && connection.State.HasFlag(ConnectionState.Open);
        }
        public SqlConnection GetConnection() => connection;
    }
}
