// Stand-in for SharePoint's web part page base class: a plain ASP.NET page here.
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPartPage : Page
    {
    }
}

namespace Microsoft.SharePoint.Utilities
{
    // Stand-in: the namespace is imported by the welcome page; nothing of it is called.
    public static class SPUtility
    {
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>
    /// Stand-in for a web part zone: holds its web parts as child controls and renders each part's
    /// contents, as SharePoint's zone does (Mono's WebPart cannot render itself).
    /// </summary>
    public class WebPartZone : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control part in Controls)
            {
                if (part is System.Web.UI.WebControls.WebParts.WebPart)
                {
                    foreach (Control content in part.Controls)
                        content.RenderControl(writer);
                }
                else
                {
                    part.RenderControl(writer);
                }
            }
        }
    }
}
