// Stand-in for SharePoint's site collection and web objects over the in-memory site store.
using System;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private SPWeb _rootWeb;

        public SPSite(string requestUrl)
        {
            Url = requestUrl.TrimEnd('/');
        }

        public string Url { get; }

        public string ServerRelativeUrl => new Uri(Url).AbsolutePath;

        public SPWeb RootWeb => _rootWeb ?? (_rootWeb = new SPWeb(this));

        /// <summary>The site has only its root web.</summary>
        public SPWeb OpenWeb() => new SPWeb(this);

        /// <summary>The web at that server-relative URL, which can only be the root web.</summary>
        public SPWeb OpenWeb(string strUrl) => strUrl.TrimEnd('/') == ServerRelativeUrl.TrimEnd('/')
            ? new SPWeb(this)
            : throw new System.IO.FileNotFoundException("There is no web at " + strUrl + ".");

        public void Dispose()
        {
            _rootWeb?.Dispose();
            _rootWeb = null;
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site)
        {
            Site = site;
        }

        public SPSite Site { get; }

        public bool AllowUnsafeUpdates { get; set; }

        public SPFieldCollection Fields => new SPFieldCollection(SiteStore.Current);

        public SPContentTypeCollection ContentTypes => new SPContentTypeCollection(SiteStore.Current);

        public SPUser CurrentUser => new SPUser(HttpContext.Current?.User?.Identity?.Name);

        public void Dispose()
        {
        }
    }

    public class SPUser
    {
        internal SPUser(string loginName)
        {
            LoginName = string.IsNullOrEmpty(loginName) ? "anonymous" : loginName;
            UserToken = new SPUserToken();
        }

        public string LoginName { get; }

        public SPUserToken UserToken { get; }
    }

    public class SPUserToken
    {
        internal SPUserToken()
        {
        }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.SharePoint.Security
{
    // Stand-in: the feature receiver imports this namespace; nothing of it is used.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SharePointPermissionAttribute : Attribute
    {
    }
}
