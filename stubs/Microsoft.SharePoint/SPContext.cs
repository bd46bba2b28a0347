// Stand-in for SharePoint's request context: the site is the web application the request came to.
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private SPContext(HttpRequest request)
        {
            Site = new SPSite(request.Url.GetLeftPart(System.UriPartial.Authority) + request.ApplicationPath);
        }

        public static SPContext Current => HttpContext.Current == null ? null : new SPContext(HttpContext.Current.Request);

        public SPSite Site { get; }
    }
}
