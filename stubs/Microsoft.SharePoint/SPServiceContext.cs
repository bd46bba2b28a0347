// Stand-in for SharePoint's service context: each service application proxy asked for is a new
// instance of that stand-in proxy type.
using System;

namespace Microsoft.SharePoint
{
    public class SPServiceContext
    {
        public static SPServiceContext Current => new SPServiceContext();

        public object GetDefaultProxy(Type proxyType) => Activator.CreateInstance(proxyType, true);
    }
}
