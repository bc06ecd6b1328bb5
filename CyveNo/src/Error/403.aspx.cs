/*
 * Code-behind for the 403 page, whose empty Page_Load leaves output to the markup.
 */
using System;
using System.Web.UI;

namespace CyveNo.Error
{
    
    public partial class _403 : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
