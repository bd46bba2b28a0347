using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;

namespace EvreTo.Features.Site_ColumnsContentTypes
{
    /// <summary>
    /// This class handles the event raised during feature activation.
    /// </summary>    
    [Guid("1e0fefda-6a7f-423e-b23b-b891588a70be")]
    public class Site_ColumnsContentTypesEventReceiver : SPFeatureReceiver
    {
       
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The feature is scoped to the site collection, so Parent is the SPSite; the feature
            // framework owns it and disposes it, so the receiver leaves it open.
            SPSite site = properties.Feature.Parent as SPSite;
            // OpenWeb with no arguments returns the root web, so the columns and content type
            // are created on the top site.
            using (SPWeb web = site.OpenWeb())
            {
                SPFieldCollection fields = web.Fields;

                // Allow updates to the current site.
                web.AllowUnsafeUpdates = true;

                // Check if the ToysPrice2 field exists in the current site column collection.
                // If it doesn't exist, add it to the programmatically.
                if (!fields.ContainsField("ToysPrice2"))
                {
                    // CreateNewField only builds an unsaved field object; it reaches the site
                    // when passed to Fields.Add.
                    SPFieldCurrency ToysPrice2field = fields.CreateNewField("Currency", "ToysPrice2") as SPFieldCurrency;
                    // The internal name comes from CreateNewField, and ContainsField checks
                    // against "ToysPrice2", so the names must stay in step.
                    ToysPrice2field.StaticName = "ToysPrice2";
                    ToysPrice2field.Title = "Price2";
                    ToysPrice2field.Group = "QuataTor Columns"; // This value will be used in the site column group
                    ToysPrice2field.Required = true;
                    ToysPrice2field.DisplayFormat = SPNumberFormatTypes.OneDecimal;
                    web.Fields.Add(ToysPrice2field);
                }

                // Check if the AgeGroup2 field exists in the current site column collection.
                // If it doesn't exist, add it to the programmatically.
                if (!fields.ContainsField("AgeGroup2"))
                {
                    SPFieldChoice AgeGroupfield = fields.CreateNewField("Choice", "AgeGroup2") as SPFieldChoice;
                    AgeGroupfield.StaticName = "AgeGroup2";
                    AgeGroupfield.Title = "Age Group2";
                    AgeGroupfield.Group = "QuataTor Columns"; // This value will be used in the site column group
                    AgeGroupfield.Required = true;
                    // Choices are listed in ascending age order, which sets the order users
                    // see.
                    AgeGroupfield.Choices.Add("0-1");
                    AgeGroupfield.Choices.Add("1-3");
                    AgeGroupfield.Choices.Add("3-6");
                    AgeGroupfield.Choices.Add("6-9");
                    AgeGroupfield.Choices.Add("9-12");
                    AgeGroupfield.Choices.Add("12+");
                    web.Fields.Add(AgeGroupfield);
                }

                SPContentTypeCollection cts = web.ContentTypes;
                // A missing name gives null rather than an exception, so activating again
                // leaves an existing Toys2 type untouched.
                if (cts["Toys2"] == null)
                {
                    // create the content type with Item as a parent
                    SPContentType ToysCT = new SPContentType(cts[SPBuiltInContentTypeId.Item],
                    cts,
                    "Toys2");
                    // Group only sorts the type in the site's content type gallery.
                    ToysCT.Group = "QuataTor Content Types"; // This value will be used in the content type group
                    ToysCT.Description = "Content type used to store information about toys";

                    // Get the site columns that we want to associate with the content type.
                    SPField ToysPrice2column = web.Fields.GetFieldByInternalName("ToysPrice2");
                    // Both lookups succeed because the blocks above have just ensured each
                    // column exists on this web.
                    SPField AgeGroupcolumn = web.Fields.GetFieldByInternalName("AgeGroup2");

                    SPFieldLink ToysPrice2Link = new SPFieldLink(ToysPrice2column);
                    SPFieldLink AgeGroupLink = new SPFieldLink(AgeGroupcolumn);
                    ToysCT.FieldLinks.Add(ToysPrice2Link);
                    ToysCT.FieldLinks.Add(AgeGroupLink);
                    // The type is not saved until added here; the field links must already be
                    // attached, because they are committed to the site along with it.
                    cts.Add(ToysCT); // CONTENT TYPE CREATED
                }

                // Restore security to the current site.
                web.AllowUnsafeUpdates = false;
            }
        }
    }
}
