using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace QuataTor.Tests
{
    [Collection("Site")]
    public class ConvertMeToPdfTests
    {
        /// <summary>
        /// The tests write source files straight into this folder and read the converter's PDF from
        /// it, so it must be the folder the site serves as "Shared Documents".
        /// </summary>
        private static readonly string Library = Path.Combine(SiteFixture.SiteFolder, "Shared Documents");
        private readonly string _pageUrl;

        public ConvertMeToPdfTests(SiteFixture site)
        {
            _pageUrl = site.BaseUrl + "_layouts/QuavaTor/ConvertMeToPDF.aspx";
        }

        private static void WriteDocx(string path, string text)
        {
            // ZipFile.Open in Create mode throws if the file exists, and "bad.docx" is written
            // again on every run.
            File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                void Part(string name, string xml)
                {
                    // No byte order mark, so the XML declaration is the first thing in each part.
                    // The text goes in unescaped, so it must not contain "<" or "&".
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                        writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml);
                }
                // These three parts are the least a Word package needs: content types, a root
                // relationship to the main part, and the body.
                Part("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Part("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Part("word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + text + "</w:t></w:r></w:p></w:body></w:document>");
            }
        }

        private HttpResponseMessage Get(string query)
        {
            // Redirects are not followed, so the 302 and its Location can be asserted. The long
            // timeout allows for the conversion running inside the request.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(2) })
                return client.GetAsync(_pageUrl + query).Result;
        }

        [Fact]
        public void DocumentIsConvertedBesideItAndTheLibraryShown()
        {
            // A fresh name on each run means no PDF can be left over from an earlier run.
            string name = "toys-" + Guid.NewGuid().ToString("N");
            WriteDocx(Path.Combine(Library, name + ".docx"), "Toys for every age");

            var answer = Get("?ItemUrl=/sites/quavator/Shared%20Documents/" + name + ".docx");

            Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
            // OriginalString is the header as the server sent it, before Uri escaping turns the
            // space into %20.
            Assert.EndsWith("/sites/quavator/Shared Documents", answer.Headers.Location.OriginalString);
            byte[] pdf = File.ReadAllBytes(Path.Combine(Library, name + ".pdf"));
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }

        [Fact]
        public void DocFileKeepsItsSourceAndGetsAPdf()
        {
            string name = "plans-" + Guid.NewGuid().ToString("N");
            string source = Path.Combine(Library, name + ".doc");
            // A .doc file with docx content. Its bytes are compared afterwards, so the conversion
            // must neither rewrite nor remove the source.
            WriteDocx(source, "Plans for the toy fair");
            byte[] before = File.ReadAllBytes(source);

            Assert.Equal(HttpStatusCode.Found, Get("?ItemUrl=/sites/quavator/Shared%20Documents/" + name + ".doc").StatusCode);

            Assert.Equal(before, File.ReadAllBytes(source));
            Assert.True(File.Exists(Path.Combine(Library, name + ".pdf")));
        }

        [Fact]
        public void BadItemUrlStopsBeforeAnyConversion()
        {
            WriteDocx(Path.Combine(Library, "bad.docx"), "Not to be converted");
            // No ItemUrl, a path without a leading slash, and a protocol-relative URL to another
            // host. Each must give a 500 with the message and no PDF.
            foreach (string query in new[] { "", "?ItemUrl=Shared%20Documents/bad.docx", "?ItemUrl=//otherhost/sites/quavator/Shared%20Documents/bad.docx" })
            {
                var answer = Get(query);
                Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
                Assert.Contains("Invalid item URL.", answer.Content.ReadAsStringAsync().Result);
            }
            Assert.False(File.Exists(Path.Combine(Library, "bad.pdf")));
        }
    }
}
