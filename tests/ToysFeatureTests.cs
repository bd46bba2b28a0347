/*
 * Runs the Site_ColumnsContentTypes feature receiver's FeatureActivated directly against the site
 * at SiteUrl, then inspects the root web. The first test checks the currency column ToysPrice2,
 * the choice column AgeGroup2, and the Toys2 content type. Toys2 derives from Item and links those
 * two columns in that order. The second test activates twice and checks that nothing is
 * duplicated.
 */
using System.Linq;
using EvreTo.Features.Site_ColumnsContentTypes;
using Microsoft.SharePoint;
using Xunit;

namespace QuataTor.Tests
{
    public class ToysFeatureTests
    {
        private const string SiteUrl = "http://127.0.0.1/sites/quavator";

        private static void Activate()
        {
            // Builds the SPSite, SPFeature and SPFeatureReceiverProperties chain by hand so the
            // receiver can be called as a plain method.
            new Site_ColumnsContentTypesEventReceiver().FeatureActivated(
                new SPFeatureReceiverProperties(new SPFeature(new SPSite(SiteUrl))));
        }

        [Fact]
        public void ActivationCreatesColumnsAndContentType()
        {
            Activate();

            var web = new SPSite(SiteUrl).OpenWeb();
            var price = Assert.IsType<SPFieldCurrency>(web.Fields.GetFieldByInternalName("ToysPrice2"));
            Assert.Equal(("Price2", "QuataTor Columns", true, SPNumberFormatTypes.OneDecimal), (price.Title, price.Group, price.Required, price.DisplayFormat));
            var age = Assert.IsType<SPFieldChoice>(web.Fields.GetFieldByInternalName("AgeGroup2"));
            Assert.Equal(("Age Group2", "QuataTor Columns", true), (age.Title, age.Group, age.Required));
            Assert.Equal(new[] { "0-1", "1-3", "3-6", "6-9", "9-12", "12+" }, age.Choices.Cast<string>());

            var toys = web.ContentTypes["Toys2"];
            Assert.True(toys.Id.IsChildOf(SPBuiltInContentTypeId.Item));
            Assert.Equal("Item", toys.Parent.Name);
            Assert.Equal(("QuataTor Content Types", "Content type used to store information about toys"), (toys.Group, toys.Description));
            // Sequence equality compares element by element, so the link order (price, then age)
            // is part of the check.
            Assert.Equal(new[] { price.Id, age.Id }, toys.FieldLinks.Select(l => l.Id));
        }

        [Fact]
        public void SecondActivationChangesNothing()
        {
            Activate();
            var web = new SPSite(SiteUrl).OpenWeb();
            // The id is captured before the second activation, so a deleted and recreated Toys2
            // would show up as a different id.
            var before = web.ContentTypes["Toys2"].Id;

            Activate();

            // Two columns from the first activation; a second activation that re-added them would
            // make this count 4.
            Assert.Equal(2, web.Fields.Count(f => f.Group == "QuataTor Columns"));
            Assert.Single(web.ContentTypes, c => c.Name == "Toys2");
            Assert.Equal(before, web.ContentTypes["Toys2"].Id);
            Assert.Equal(2, web.ContentTypes["Toys2"].FieldLinks.Count);
        }
    }
}
