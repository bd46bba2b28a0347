// Stand-in for SharePoint's application page base class (pages served under _layouts): a plain
// ASP.NET page here.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
    }
}
