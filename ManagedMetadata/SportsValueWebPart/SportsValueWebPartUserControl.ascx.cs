/*
 * Sets up a SharePoint managed metadata picker that edits the default value of a site column. On
 * each request OnInit looks up the 'Sports' term group in the online term stores. It then creates
 * the 'Athletes' and 'Sports' taxonomy columns in the site's root web if they are missing.
 * CreateChildControls binds the picker to the Athletes term set and fills it with that column's
 * current default. The save handler links the column to one content type and writes the picked
 * term back as the column default; it and CreateChildControls both depend on _termGroup, which
 * OnInit leaves null when the group cannot be found.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;

namespace ManagedMetadata.SportsValueWebPart
{
    public class SportsValueWebPartUserControl : UserControl
    {
        protected TaxonomyWebTaggingControl WebTaggingControl;
        protected Label ErrorMessage;
        /// <summary>
        /// Set by OnInit on each request, since the control is rebuilt per request; null means no
        /// online term store returned the group.
        /// </summary>
        private Group _termGroup;
        private TermSet _athleteTermSet;
        private TermSet _sportsTermSet;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ErrorMessage.Text = string.Empty;

            try
            {
                var site = SPContext.Current.Site;
                var session = new TaxonomySession(site);

                if (session.TermStores.Count > 0)
                {

                    // Every online store is tried, so with several stores the last one holding the
                    // group wins; a store that throws sets the message but leaves any group found
                    // in an earlier store in place.
                    foreach (TermStore termStore in session.TermStores)
                    {
                        if (termStore.IsOnline)
                        {
                            try
                            {
                                _termGroup = termStore.Groups["Sports"];
                            }
                            catch
                            {
                                ErrorMessage.Text = string.Format("The group named 'Sports' in the SharePoint termstore is " +
                                                                  " unavailable in termstore '{0}'. ", termStore.Name);
                            }
                        }
                    }

                    // Without the group there are no term sets to build the columns from; the
                    // message is shown and the web part stops here.
                    if (_termGroup == null)
                    {
                        ErrorMessage.Text = string.Format("The SharePoint term group 'Sports' is currently unavailable.");
                        return;
                    }

                    if (!Page.IsPostBack)
                        _athleteTermSet = _termGroup.TermSets["Athletes"];

                    // Create Site Column
                    CreateMMSSiteColumns("Athletes", "Athletes", _athleteTermSet);

                    // The Sports term set is fetched on every request, unlike the Athletes set
                    // above.
                    _sportsTermSet = _termGroup.TermSets["Sports"];
                    CreateMMSSiteColumns("Sports", "Sports", _sportsTermSet);
                }
                else
                {
                    ErrorMessage.Text = "The SharePoint termstore is currently unavailable.";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage.Text = "An error occurred while loading this Web Part. " + ex.Message;
            }
        }

        /// <summary>
        /// Creates the taxonomy column only if no field with that static name exists, so repeat
        /// calls on later requests change nothing; termSet is read only in that case.
        /// </summary>
        private void CreateMMSSiteColumns(string fieldName, string internalFieldName, TermSet termSet)
        {
            var site = SPContext.Current.Site;
            // The root web, where the picker and the save read the column, also on a subsite page.
            using (var web = site.OpenWeb(site.ServerRelativeUrl))
            {
                // Lets the write go through on a GET request, where SharePoint would otherwise
                // refuse changes that carry no form digest.
                web.AllowUnsafeUpdates = true;

                TaxonomyField taxField = null;

                if (!web.Fields.ContainsFieldWithStaticName(internalFieldName))
                {
                    // CreateNewField only builds the field object; it is stored in the web by the
                    // Add below.
                    taxField = web.Fields.CreateNewField("TaxonomyFieldType", fieldName) as TaxonomyField;
                    taxField.StaticName = internalFieldName;
                    taxField.AllowMultipleValues = false;
                    // Anchoring at the term set's own id makes the whole set selectable from its
                    // top level; SspId names the term store that holds it.
                    taxField.AnchorId = termSet.Id;
                    taxField.CreateValuesInEditForm = false;
                    taxField.Open = false;
                    taxField.SspId = _termGroup.TermStore.Id;
                    taxField.TargetTemplate = String.Empty;
                    taxField.TermSetId = termSet.Id;
                    taxField.Required = false;
                    taxField.ShowInDisplayForm = true;
                    taxField.ShowInEditForm = true;
                    taxField.ShowInNewForm = true;
                    taxField.Group = "_Sports Columns";

                    web.Fields.Add(taxField);
                    taxField.Update();
                }
                web.AllowUnsafeUpdates = false;
            }
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // OnInit has already shown why the 'Sports' group is missing.
            if (_termGroup == null)
                return;

            // Re-read on every request, because OnInit loads this set only on the first one.
            _athleteTermSet = _termGroup.TermSets["Athletes"];

            // The save handler and AddSiteColumnsToContentTypes find the column through this
            // attribute, so it must match the column's internal name.
            WebTaggingControl.Attributes.Add("InternalName", "Athletes");
            WebTaggingControl.ToolTip = "Athletes";
            WebTaggingControl.SSPList = _termGroup.TermStore.Id.ToString();
            WebTaggingControl.GroupId = _termGroup.Id;
            WebTaggingControl.TermSetList = _athleteTermSet.Id.ToString();
            WebTaggingControl.AllowFillIn = false;
            WebTaggingControl.IsAddTerms = false;
            WebTaggingControl.IsDisplayPickerButton = true;
            WebTaggingControl.IsIgnoreFormatting = false;
            WebTaggingControl.IsIncludeDeprecated = false;
            WebTaggingControl.IsIncludeUnavailable = false;
            WebTaggingControl.IsIncludePathData = true;
            WebTaggingControl.IsIncludeTermSetName = false;
            WebTaggingControl.ID = _athleteTermSet.Id.ToString();

            // Prefills the picker with the column default, the value BtnSiteColumnSaveClick
            // writes; an empty default leaves the picker empty.
            var taxField = (TaxonomyField)SPContext.Current.Site.RootWeb.Fields.GetFieldByInternalName("Athletes");
            WebTaggingControl.Text = taxField.DefaultValue;
        }
        protected void BtnSiteColumnSaveClick(object sender, EventArgs e)
        {
            // Without the 'Sports' group the picker is not set up; OnInit's message stays.
            if (_termGroup == null)
                return;

            ErrorMessage.Text = string.Empty;

            // Runs before the default is set, so the column is linked to the content type even
            // when the picked value is rejected below.
            AddSiteColumnsToContentTypes();

            // Reads the field from the root web, the web AddSiteColumnsToContentTypes also opens.
            var taxField = SPContext.Current.Site.RootWeb.Fields.GetFieldByInternalName(WebTaggingControl.Attributes["InternalName"]) as TaxonomyField;
            if (!string.IsNullOrEmpty(WebTaggingControl.Text))
            {
                var taxValue = new TaxonomyFieldValue(taxField);
                try
                {
                    // Throws when the text is not a label and term id pair, as with typed text
                    // that matches no term; the catch then clears the default.
                    taxValue.PopulateFromLabelGuidPair(WebTaggingControl.Text);
                    taxValue.WssId = -1;
                    // The value is given -1 as its item id and a lower-case term id before
                    // ValidatedString turns it into the default string.
                    taxValue.TermGuid = taxValue.TermGuid.ToLower();

                    taxField.DefaultValue = taxValue.ValidatedString;
                }
                catch
                {
                    // Appended with a line break because the label shows its text as HTML.
                    ErrorMessage.Text += string.Format("Creating a new value is not allowed in the '{0}' field, please select from the existing terms.<br />", WebTaggingControl.ToolTip);
                    taxField.DefaultValue = string.Empty;
                }

                taxField.UserCreated = false;
                // Update(true) also pushes the new default to list columns made from this site
                // column.
                taxField.Update(true);
            }
            else
            {
                taxField.DefaultValue = string.Empty;
                taxField.Update(true);
            }
        }
        private void AddSiteColumnsToContentTypes()
        {
            using (var web = SPContext.Current.Site.OpenWeb(SPContext.Current.Site.ServerRelativeUrl))
            {
                // The content type is looked up by a fixed id in the root web; only the column
                // named by the picker's attribute, Athletes, is linked to it.
                var parentContentType = web.ContentTypes[new SPContentTypeId("0x010100a5313eb770254aadb50f4795775093e6")];
                var taxField = web.Fields.GetFieldByInternalName(WebTaggingControl.Attributes["InternalName"]) as TaxonomyField;
                var fieldLink = new SPFieldLink(taxField);
                // A content type links a column once; a later save finds the link already there.
                if (parentContentType.FieldLinks[taxField.Id] == null)
                    parentContentType.FieldLinks.Add(fieldLink);
                // Update(true, false) pushes the field link to child content types.
                parentContentType.Update(true, false);
            }
        }
    }
}
