// Stand-in for Word Automation Services' synchronous conversion: both URLs are resolved to files of
// the current site's folder (case-insensitively, as SharePoint URLs are), and LibreOffice
// (`soffice --headless --convert-to`) does the conversion.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using Microsoft.Office.Word.Server.Service;
using Microsoft.SharePoint;

namespace Microsoft.Office.Word.Server.Service
{
    public class WordServiceApplicationProxy
    {
        internal WordServiceApplicationProxy()
        {
        }
    }
}

namespace Microsoft.Office.Word.Server.Conversions
{
    public enum SaveFormat
    {
        /// <summary>The output format follows the output file's extension.</summary>
        Automatic,
    }

    public class ConversionJobSettings
    {
        public SaveFormat OutputFormat { get; set; }
    }

    public class ConversionItemInfo
    {
        internal ConversionItemInfo(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool Succeeded => ErrorMessage == null;
        public string ErrorMessage { get; }
    }

    public class SyncConverter
    {
        private readonly ConversionJobSettings _settings;

        /// <summary>
        /// The proxy argument is ignored here, unlike Word Automation Services, which sends the
        /// conversion to that service application.
        /// </summary>
        public SyncConverter(WordServiceApplicationProxy proxy, ConversionJobSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Stored but never read: the conversion runs under this process's own account rather than
        /// as the token's user.
        /// </summary>
        public SPUserToken UserToken { get; set; }

        public ConversionItemInfo Convert(string inputFile, string outputFile)
        {
            string input = SiteFile(inputFile);
            string output = SiteFile(outputFile);
            if (input == null || !File.Exists(input))
                return new ConversionItemInfo("The input file does not exist.");
            if (output == null || !Directory.Exists(Path.GetDirectoryName(output)))
                return new ConversionItemInfo("The output location does not exist.");

            string work = Path.Combine(Path.GetTempPath(), "wordconversion-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                // The format always comes from the output file's extension and the settings'
                // OutputFormat is never read, whereas the real service also accepts fixed formats
                // such as PDF or XPS.
                string format = Path.GetExtension(output).TrimStart('.');
                var start = new ProcessStartInfo("soffice",
                    "-env:UserInstallation=file://" + work + "/profile --headless --convert-to " + format
                    + " --outdir \"" + work + "\" \"" + input + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                using (var soffice = Process.Start(start))
                {
                    string log = soffice.StandardOutput.ReadToEnd() + soffice.StandardError.ReadToEnd();
                    soffice.WaitForExit();
                    string converted = Path.Combine(work, Path.GetFileNameWithoutExtension(input) + "." + format);
                    if (!File.Exists(converted))
                        return new ConversionItemInfo("The conversion failed: " + log);
                    File.Copy(converted, output, true);
                }
                return new ConversionItemInfo(null);
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>
        /// The file of the current site that the URL names, each existing folder or file matched
        /// without regard to case; null for a URL outside the site.
        /// </summary>
        private static string SiteFile(string url)
        {
            var site = SPContext.Current.Site;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                || !string.Equals(uri.GetLeftPart(UriPartial.Authority), new Uri(site.Url).GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase))
                return null;
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            string root = site.ServerRelativeUrl.TrimEnd('/') + "/";
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return null;

            string file = HttpRuntime.AppDomainAppPath;
            foreach (string name in path.Substring(root.Length).Split('/'))
            {
                if (name.Length == 0 || name == "." || name == "..")
                    return null;
                string existing = Directory.Exists(file)
                    ? Directory.EnumerateFileSystemEntries(file).FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
                    : null;
                file = existing ?? Path.Combine(file, name);
            }
            return file;
        }
    }
}
