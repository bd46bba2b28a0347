// Stand-in for SharePoint's content types: objects are copies; ContentTypes.Add and Update save them
// to the in-memory site store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public struct SPContentTypeId : IEquatable<SPContentTypeId>
    {
        private readonly string _id;

        public SPContentTypeId(string id)
        {
            _id = id.ToLowerInvariant();
        }

        public bool IsChildOf(SPContentTypeId id) => _id != id._id && _id.StartsWith(id._id);

        public bool Equals(SPContentTypeId other) => _id == other._id;

        public override bool Equals(object obj) => obj is SPContentTypeId other && Equals(other);

        public override int GetHashCode() => _id.GetHashCode();

        public override string ToString() => _id;
    }

    public static class SPBuiltInContentTypeId
    {
        public static readonly SPContentTypeId Item = new SPContentTypeId("0x01");
        public static readonly SPContentTypeId Document = new SPContentTypeId("0x0101");
    }

    public class SPContentType
    {
        internal SPContentType(SPContentTypeId id, SPContentType parent, string name, string group)
        {
            Id = id;
            Parent = parent;
            Name = name;
            Group = group;
        }

        /// <summary>A new, unsaved child of the parent; its id is the parent's, "00" and a GUID.</summary>
        public SPContentType(SPContentType parentContentType, SPContentTypeCollection parentCollection, string name)
            : this(new SPContentTypeId(parentContentType.Id + "00" + Guid.NewGuid().ToString("N")), parentContentType, name, null)
        {
        }

        public SPContentTypeId Id { get; }
        public SPContentType Parent { get; }
        public string Name { get; }
        public string Group { get; set; }
        public string Description { get; set; }
        public SPFieldLinkCollection FieldLinks { get; private set; } = new SPFieldLinkCollection();

        /// <summary>Saves the type; with updateChildren, its children get the field links they lack.</summary>
        public void Update(bool updateChildren, bool throwOnSealedOrReadOnly)
        {
            var store = SiteStore.Current;
            store.SaveContentType(this);
            // throwOnSealedOrReadOnly is never read, since no content type here can be sealed or
            // read-only, unlike SharePoint, where it decides whether such a type throws.
            if (!updateChildren)
                return;
            // Each descendant (any id with this id as a prefix) only gains the field links it
            // lacks, whereas SharePoint's push-down carries the parent's other changes to its
            // children as well.
            foreach (var child in store.ContentTypes.Where(c => c.Id.IsChildOf(Id)).ToList())
            {
                var copy = child.Clone();
                foreach (var link in FieldLinks.Where(l => copy.FieldLinks[l.Id] == null))
                    copy.FieldLinks.Add(link);
                store.SaveContentType(copy);
            }
        }

        internal SPContentType Clone()
        {
            var copy = (SPContentType)MemberwiseClone();
            copy.FieldLinks = new SPFieldLinkCollection();
            foreach (var link in FieldLinks)
                copy.FieldLinks.Add(link);
            return copy;
        }
    }

    public class SPContentTypeCollection : IEnumerable<SPContentType>
    {
        private readonly SiteStore _store;

        internal SPContentTypeCollection(SiteStore store)
        {
            _store = store;
        }

        /// <summary>The type of that name, or null.</summary>
        public SPContentType this[string name] => _store.ContentTypes.FirstOrDefault(c => c.Name == name)?.Clone();

        /// <summary>The type of that id, or null.</summary>
        public SPContentType this[SPContentTypeId id] => _store.ContentTypes.FirstOrDefault(c => c.Id.Equals(id))?.Clone();

        public SPContentType Add(SPContentType contentType)
        {
            if (_store.ContentTypes.Any(c => c.Name == contentType.Name))
                throw new SPException("A content type with the name \"" + contentType.Name + "\" already exists.");
            _store.SaveContentType(contentType);
            return this[contentType.Id];
        }

        public IEnumerator<SPContentType> GetEnumerator() => _store.ContentTypes.Select(c => c.Clone()).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SPFieldLink
    {
        public SPFieldLink(SPField field)
        {
            Id = field.Id;
            Name = field.InternalName;
        }

        public Guid Id { get; }
        public string Name { get; }
    }

    public class SPFieldLinkCollection : IEnumerable<SPFieldLink>
    {
        private readonly List<SPFieldLink> _links = new List<SPFieldLink>();

        public int Count => _links.Count;

        /// <summary>The link to the field of that id, or null.</summary>
        public SPFieldLink this[Guid id] => _links.FirstOrDefault(l => l.Id == id);

        /// <summary>A content type links a field once: a second link of that name throws.</summary>
        public void Add(SPFieldLink fieldLink)
        {
            if (_links.Any(l => l.Name == fieldLink.Name))
                throw new SPException("The content type already has a link named \"" + fieldLink.Name + "\".");
            _links.Add(fieldLink);
        }

        public IEnumerator<SPFieldLink> GetEnumerator() => _links.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
