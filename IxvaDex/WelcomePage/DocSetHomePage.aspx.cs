/*
 * A SharePoint web part page that, on load, sets its tag line label to a fixed two-line message.
 */
using System;
using System.Web;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.WebControls;

namespace IxvaDex.WelcomePage
{
    public class DocSetHomePage : WebPartPage
    {
        protected Label TagLine;
        protected override void OnLoad(EventArgs e)
        {
            // Label writes Text without HTML encoding, so the br tag shows as a line break.
            TagLine.Text = String.Format("More Fun with <br />QuataTor!");
        }
     }
}
