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
