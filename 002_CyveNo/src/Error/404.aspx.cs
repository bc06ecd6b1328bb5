using System;
using System.Web.UI;
using GalriNo.Web.Authentication;
using GalriNo.Web.Manager;
using MiWebHelper = GalriNo.Web.Utilities.MiWebHelper;
using MiQueryHelper = GalriNo.Extensions.QueryHelper;
using Westwind.Web;
using System.Net.Http;
using GalriNo.Domain;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using Westwind.Web.WebServices;

namespace CyveNo.Error
{
    public partial class _404 : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
