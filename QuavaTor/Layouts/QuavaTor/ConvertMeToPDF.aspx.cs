using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;   
using Microsoft.Office.Word.Server.Conversions;
using Microsoft.Office.Word.Server.Service;

namespace QuavaTor.Layouts.QuavaTor
{
    public partial class ConvertMeToPDF : LayoutsPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert only on the first request; a postback does nothing.
            if (!IsPostBack)
            {
                SPSite Site = SPContext.Current.Site;

                // Use the context to get Request Query String
                String strItemUrl = Request.QueryString["ItemUrl"];

                // Full URL of the site host, without the server-relative part
                String strFullQexWordUrl = new Uri(Site.Url).GetLeftPart(UriPartial.Authority);

                // build full URL to document
                String strFullUrlToDoc = strFullQexWordUrl + strItemUrl;

                // The item must be a server-relative URL on this site's host
                Uri siteUri = new Uri(Site.Url);
                Uri docUri;
                if (String.IsNullOrEmpty(strItemUrl)
                    || !strItemUrl.StartsWith("/")
                    || strItemUrl.StartsWith("//")
                    || !Uri.TryCreate(strFullUrlToDoc, UriKind.Absolute, out docUri)
                    || Uri.Compare(docUri, siteUri, UriComponents.SchemeAndServer | UriComponents.UserInfo, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Stop before any conversion job is created.
                    throw new SPException("Invalid item URL.");
                }

                // Output PDF file which will be underneath - build PDF link: only the extension changes
                String strPDFFile = System.IO.Path.ChangeExtension(strFullUrlToDoc.ToLower(), ".pdf");

                // Library URL for updates below
                String strLibURL = strFullUrlToDoc.Remove(strFullUrlToDoc.LastIndexOf('/'));

                SPServiceContext context = SPServiceContext.Current;

                // Get proxy and set conversion settings.
                WordServiceApplicationProxy wordProxy = context.GetDefaultProxy(typeof(WordServiceApplicationProxy)) as WordServiceApplicationProxy;

                ConversionJobSettings wordJobSettings = new ConversionJobSettings();              
                // With Automatic, the output format follows the target file's extension.
                wordJobSettings.OutputFormat = SaveFormat.Automatic;

                // Create Sync converter            
                SyncConverter converter = new SyncConverter(wordProxy, wordJobSettings);

                // Run the job under the requesting user, so their own read and write permissions
                // apply to both files.
                converter.UserToken = Site.RootWeb.CurrentUser.UserToken;

                // Convert the file.
                ConversionItemInfo results = converter.Convert(strFullUrlToDoc, strPDFFile);
                if (!results.Succeeded)
                    throw new SPException(results.ErrorMessage);

                // Redirect to library
                Response.Redirect(strLibURL);
            }
        }
    }
}
