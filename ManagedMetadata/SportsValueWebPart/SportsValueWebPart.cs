using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;

namespace ManagedMetadata.SportsValueWebPart
{
    /// <summary>
    /// Hidden from the web part toolbox; it is added through its feature instead.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class SportsValueWebPart : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/ManagedMetadata/SportsValueWebPart/SportsValueWebPartUserControl.ascx";

        /// <summary>
        /// The web part only hosts the user control; all term store and column logic runs in that
        /// control's OnInit, CreateChildControls and save handler.
        /// </summary>
        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
