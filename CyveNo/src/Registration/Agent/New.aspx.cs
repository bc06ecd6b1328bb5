/*
 * A page class marked with ISelfService that does no server work when loading.
 */
using System;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Interfaces;

namespace CyveNo.Registration.Agent
{
    public class New : CyveNo.Web.BasePage, ISelfService
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }
}
