// Stand-in for SharePoint's site columns: field objects are copies; Fields.Add and Update save them
// to the in-memory site store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.SharePoint.Taxonomy;

namespace Microsoft.SharePoint
{
    public class SPField
    {
        internal SPField(string typeAsString, string internalName)
        {
            Id = Guid.NewGuid();
            TypeAsString = typeAsString;
            InternalName = StaticName = Title = internalName;
        }

        public Guid Id { get; }
        public string InternalName { get; }
        public string StaticName { get; set; }
        public string Title { get; set; }
        public string TypeAsString { get; }
        public string Group { get; set; }
        public bool Required { get; set; }
        public string DefaultValue { get; set; }
        public bool UserCreated { get; set; } = true;
        public bool ShowInDisplayForm { get; set; }
        public bool ShowInEditForm { get; set; }
        public bool ShowInNewForm { get; set; }

        public void Update() => SiteStore.Current.SaveField(this);

        /// <summary>The stand-in site has no lists, so there is nothing further to push the change to.</summary>
        public void Update(bool pushChangesToLists) => Update();

        internal virtual SPField Clone() => (SPField)MemberwiseClone();
    }

    public enum SPNumberFormatTypes
    {
        Automatic,
        NoDecimal,
        OneDecimal,
        TwoDecimals,
        ThreeDecimals,
        FourDecimals,
        FiveDecimals,
    }

    public class SPFieldCurrency : SPField
    {
        internal SPFieldCurrency(string internalName) : base("Currency", internalName)
        {
        }

        public SPNumberFormatTypes DisplayFormat { get; set; }
    }

    public class SPFieldChoice : SPField
    {
        internal SPFieldChoice(string internalName) : base("Choice", internalName)
        {
        }

        public StringCollection Choices { get; private set; } = new StringCollection();

        internal override SPField Clone()
        {
            var copy = (SPFieldChoice)base.Clone();
            copy.Choices = new StringCollection();
            foreach (string choice in Choices)
                copy.Choices.Add(choice);
            return copy;
        }
    }

    public class SPFieldCollection : IEnumerable<SPField>
    {
        private readonly SiteStore _store;

        internal SPFieldCollection(SiteStore store)
        {
            _store = store;
        }

        /// <summary>True when a field has this internal name or display name.</summary>
        public bool ContainsField(string fieldName) => _store.Fields.Any(f => f.InternalName == fieldName || f.Title == fieldName);

        public bool ContainsFieldWithStaticName(string staticName) => _store.Fields.Any(f => f.StaticName == staticName);

        /// <summary>An unsaved field of the named SharePoint type; its internal name is the name given.</summary>
        public SPField CreateNewField(string typeName, string displayName)
        {
            switch (typeName)
            {
                case "Currency": return new SPFieldCurrency(displayName);
                case "Choice": return new SPFieldChoice(displayName);
                case "TaxonomyFieldType": return new TaxonomyField(displayName);
                // Any other type name gives a plain SPField, whereas SharePoint gives the matching
                // subclass, such as SPFieldText for "Text".
                default: return new SPField(typeName, displayName);
            }
        }

        /// <summary>
        /// The internal name is the display name unchanged, whereas SharePoint escapes characters
        /// such as spaces in it (a space becomes _x0020_) and Add returns that escaped name.
        /// </summary>
        public string Add(SPField field)
        {
            if (_store.Fields.Any(f => f.InternalName == field.InternalName))
                throw new SPException("A duplicate field name \"" + field.InternalName + "\" was found.");
            _store.SaveField(field);
            return field.InternalName;
        }

        public SPField GetFieldByInternalName(string internalName)
        {
            var field = _store.Fields.FirstOrDefault(f => f.InternalName == internalName);
            if (field == null)
                throw new ArgumentException("Value does not fall within the expected range.", nameof(internalName));
            return field.Clone();
        }

        public IEnumerator<SPField> GetEnumerator() => _store.Fields.Select(f => f.Clone()).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
