// Stand-in for the SharePoint content database: one in-memory site per process, seeded from the
// embedded SiteData.xml (content types and the managed metadata term store). The object model's
// collections read copies from here, and Add/Update write them back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Taxonomy;

namespace Microsoft.SharePoint
{
    internal sealed class SiteStore
    {
        /// <summary>
        /// One store serves the whole process, so every site URL shares the same fields, content
        /// types and term stores, unlike SharePoint, where each site collection has its own.
        /// </summary>
        internal static readonly SiteStore Current = new SiteStore();

        internal readonly List<SPField> Fields = new List<SPField>();
        internal readonly List<SPContentType> ContentTypes = new List<SPContentType>();
        internal readonly List<TermStore> TermStores = new List<TermStore>();

        private SiteStore()
        {
            XElement site;
            using (var data = typeof(SiteStore).Assembly.GetManifestResourceStream("SiteData.xml"))
                site = XElement.Load(data);
            foreach (var ct in site.Elements("ContentType"))
            {
                var id = new SPContentTypeId((string)ct.Attribute("Id"));
                var parent = ContentTypes.Where(p => id.IsChildOf(p.Id)).OrderBy(p => p.Id.ToString().Length).LastOrDefault();
                ContentTypes.Add(new SPContentType(id, parent, (string)ct.Attribute("Name"), (string)ct.Attribute("Group")));
            }
            foreach (var store in site.Elements("TermStore"))
                TermStores.Add(new TermStore(store));
        }

        internal void SaveField(SPField field)
        {
            lock (this)
            {
                Save(Fields, Fields.FindIndex(f => f.InternalName == field.InternalName), field.Clone());
            }
        }

        private static void Save<T>(List<T> items, int index, T item)
        {
            if (index < 0)
                items.Add(item);
            else
                items[index] = item;
        }

        internal void SaveContentType(SPContentType contentType)
        {
            lock (this)
            {
                Save(ContentTypes, ContentTypes.FindIndex(c => c.Id.Equals(contentType.Id)), contentType.Clone());
            }
        }
    }
}
