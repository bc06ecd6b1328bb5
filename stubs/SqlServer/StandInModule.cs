// Part of the SQL Server stand-in (see TdsServer.cs): starts it, once per process, on the port of the connection string
// StoredProcedureConStr (Data Source=127.0.0.1,<port>), serving the catalogs CyveNo and CentralRegistration. The site
// starts it through this module, which Web.config registers; the tests call Start themselves.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Web;

namespace SqlServerStandIn
{
    public class StandInModule : IHttpModule
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public void Init(HttpApplication context)
        {
            Start(ConfigurationManager.ConnectionStrings["StoredProcedureConStr"].ConnectionString);
        }

        public void Dispose()
        {
        }

        public static void Start(string connectionString)
        {
            lock (Lock)
            {
                if (_started) return;
                _started = true;
                var dataSource = new SqlConnectionStringBuilder(connectionString).DataSource.Split(',');
                var port = dataSource.Length > 1 ? int.Parse(dataSource[1]) : 1433;
                var catalogs = new Dictionary<string, Dictionary<string, Procedure>>(StringComparer.OrdinalIgnoreCase)
                {
                    ["CyveNo"] = CyveNoCatalog.Procedures,
                    ["CentralRegistration"] = CentralRegistrationCatalog.Procedures,
                };
                try
                {
                    new TdsServer(port, catalogs).Start();
                }
                catch (SocketException e)
                {
                    Console.Error.WriteLine($"SQL Server stand-in not started on port {port}: {e.Message}");
                }
            }
        }
    }
}
