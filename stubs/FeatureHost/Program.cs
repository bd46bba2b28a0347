// Stand-in for SharePoint activating the site-scoped Toys feature: it hands the feature receiver the
// site as the feature's parent, as SharePoint does, then prints what the site now holds.
using System;
using System.Linq;
using EvreTo.Features.Site_ColumnsContentTypes;
using Microsoft.SharePoint;

namespace FeatureHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FeatureHost.exe SITE-URL");
                return 2;
            }
            new Site_ColumnsContentTypesEventReceiver().FeatureActivated(
                new SPFeatureReceiverProperties(new SPFeature(new SPSite(args[0]))));

            using (var site = new SPSite(args[0]))
            {
                var web = site.RootWeb;
                Console.WriteLine("Columns of group \"QuataTor Columns\":");
                foreach (var field in web.Fields.Where(f => f.Group == "QuataTor Columns"))
                {
                    string details = field is SPFieldCurrency currency ? "display format " + currency.DisplayFormat
                        : field is SPFieldChoice choice ? "choices " + string.Join(", ", choice.Choices.Cast<string>())
                        : "";
                    Console.WriteLine("  {0}: {1}, title \"{2}\", required {3}, {4}", field.InternalName, field.TypeAsString, field.Title, field.Required, details);
                }
                var toys = web.ContentTypes["Toys2"];
                if (toys != null)
                {
                    Console.WriteLine("Content type {0}: id {1}, parent {2}, group \"{3}\", description \"{4}\"", toys.Name, toys.Id, toys.Parent.Name, toys.Group, toys.Description);
                    Console.WriteLine("  field links: {0}", string.Join(", ", toys.FieldLinks.Select(l => l.Name)));
                }
            }
            return 0;
        }
    }
}
