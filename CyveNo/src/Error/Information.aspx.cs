/*
 * Code-behind for the Information page, whose Page_Load is empty, so the page shows only its
 * markup and none of the imported helpers are used.
 */
using System;
using System.Web.UI;
using MiWebHelper = GalriNo.Web.Utilities.MiWebHelper;
using Westwind.Web;
using System.Net.Http;
using GalriNo.Domain;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Error
{
    public partial class Information : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
