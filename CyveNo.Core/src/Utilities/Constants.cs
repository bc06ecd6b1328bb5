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

        /// <summary>
        /// Client name written on the mail log for mails the platform sends.
        /// </summary>
        public static string CyveNoEmail => "CyveNo";

        /// <summary>
        /// Folders (under the web root) of the mail templates and their images.
        /// </summary>
        public static class MailTemplateFolders
        {
            public static string Base => "~/EmailTemplates";
            public static string HeaderImages => "HeaderImages";
            public static string WatermarkPicPath => "WatermarkImages";
        }
    }
}
