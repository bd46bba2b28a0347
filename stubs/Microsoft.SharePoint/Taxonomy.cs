// Stand-in for SharePoint's managed metadata (Microsoft.SharePoint.Taxonomy): the term stores of the
// in-memory site store, taxonomy site columns and their values, and the term picker control.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public class TaxonomySession
    {
        /// <summary>
        /// The site argument is ignored, so every session sees the term stores of the one in-memory
        /// store, whereas SharePoint gives the stores connected to that site's web application.
        /// </summary>
        public TaxonomySession(SPSite site)
        {
            TermStores = new TermStoreCollection(SiteStore.Current.TermStores);
        }

        public TermStoreCollection TermStores { get; }
    }

    public abstract class TaxonomyItem
    {
        internal TaxonomyItem(XElement item)
        {
            Name = (string)item.Attribute("Name");
            Id = (Guid)item.Attribute("Id");
        }

        public string Name { get; }
        public Guid Id { get; }
    }

    public abstract class TaxonomyItemCollection<T> : ReadOnlyCollection<T> where T : TaxonomyItem
    {
        internal TaxonomyItemCollection(IList<T> items) : base(items)
        {
        }

        /// <summary>The item of that name; a missing name throws.</summary>
        public T this[string name] => this.FirstOrDefault(i => i.Name == name)
            ?? throw new ArgumentOutOfRangeException(nameof(name), "Specified argument was out of the range of valid values: " + name);
    }

    public class TermStoreCollection : TaxonomyItemCollection<TermStore>
    {
        internal TermStoreCollection(IList<TermStore> items) : base(items)
        {
        }
    }

    public class GroupCollection : TaxonomyItemCollection<Group>
    {
        internal GroupCollection(IList<Group> items) : base(items)
        {
        }
    }

    public class TermSetCollection : TaxonomyItemCollection<TermSet>
    {
        internal TermSetCollection(IList<TermSet> items) : base(items)
        {
        }
    }

    public class TermStore : TaxonomyItem
    {
        internal TermStore(XElement store) : base(store)
        {
            IsOnline = (bool?)store.Attribute("IsOnline") ?? true;
            Groups = new GroupCollection(store.Elements("Group").Select(g => new Group(g, this)).ToList());
        }

        public bool IsOnline { get; }
        public GroupCollection Groups { get; }
    }

    public class Group : TaxonomyItem
    {
        internal Group(XElement group, TermStore termStore) : base(group)
        {
            TermStore = termStore;
            TermSets = new TermSetCollection(group.Elements("TermSet").Select(s => new TermSet(s)).ToList());
        }

        public TermStore TermStore { get; }
        public TermSetCollection TermSets { get; }
    }

    public class TermSet : TaxonomyItem
    {
        internal TermSet(XElement termSet) : base(termSet)
        {
        }
    }

    public class TaxonomyField : SPField
    {
        internal TaxonomyField(string internalName) : base("TaxonomyFieldType", internalName)
        {
        }

        public bool AllowMultipleValues { get; set; }
        public Guid AnchorId { get; set; }
        public bool CreateValuesInEditForm { get; set; }
        public bool Open { get; set; }
        public Guid SspId { get; set; }
        public string TargetTemplate { get; set; }
        public Guid TermSetId { get; set; }
    }

    public class TaxonomyFieldValue
    {
        public TaxonomyFieldValue(TaxonomyField field)
        {
        }

        public string Label { get; set; }
        public string TermGuid { get; set; }
        public int WssId { get; set; }

        /// <summary>The value as stored in a field: "WssId;#Label|TermGuid".</summary>
        public string ValidatedString => WssId + ";#" + Label + "|" + TermGuid;

        /// <summary>Reads "Label|TermGuid"; anything else throws.</summary>
        public void PopulateFromLabelGuidPair(string text)
        {
            int bar = text.LastIndexOf('|');
            Guid termGuid;
            if (bar < 1 || !Guid.TryParse(text.Substring(bar + 1), out termGuid))
                throw new ArgumentException("The value is not a label and term GUID pair: " + text, nameof(text));
            Label = text.Substring(0, bar);
            TermGuid = text.Substring(bar + 1);
        }
    }

    /// <summary>The term picker, as a text input whose posted value is loaded back into Text.</summary>
    public class TaxonomyWebTaggingControl : WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// These settings are stored but never read, so the control renders a plain text box and
        /// takes any posted text as it is, unlike SharePoint's picker, which uses them to choose
        /// the term sets it offers.
        /// </summary>
        public string Text { get; set; }
        public string SSPList { get; set; }
        public Guid GroupId { get; set; }
        public string TermSetList { get; set; }
        public bool AllowFillIn { get; set; }
        public bool IsAddTerms { get; set; }
        public bool IsDisplayPickerButton { get; set; }
        public bool IsIgnoreFormatting { get; set; }
        public bool IsIncludeDeprecated { get; set; }
        public bool IsIncludeUnavailable { get; set; }
        public bool IsIncludePathData { get; set; }
        public bool IsIncludeTermSetName { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Input;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text ?? string.Empty);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            Text = postCollection[postDataKey];
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
