using System.Configuration;

namespace CyveNo.Core.Utilities
{
    public class Constants
    {
        public static string Conn
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["StoredProcedureConStr"].ConnectionString;
            }
        }


        public static string Conns
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["CentralRegistrationConStr"].ConnectionString;
            }
        }

        public static int ConnTimeOut
        {
            get
            {
                return 120;
            }
        }
    }
}
