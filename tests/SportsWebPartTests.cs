/*
 * Drives the Sports page of the running site over plain HTTP and checks the Athletes term picker.
 * Save fetches the page, copies every hidden input into a form, sets the picker text box and the
 * Save button by their rendered names, and posts it back. Visit fetches the page fresh. Picker and
 * Error extract the picker value and the error span text with regexes. The saved default persists
 * on the site between requests, so tests that need a known start Save a valid term first.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace QuataTor.Tests
{
    [Collection("Site")]
    public class SportsWebPartTests
    {
        private const string ValidTerm = "Usain Bolt|846CC970-1574-4C9B-8359-00B2194B478C";
        private readonly string _pageUrl;

        public SportsWebPartTests(SiteFixture site)
        {
            _pageUrl = site.BaseUrl + "SitePages/Sports.aspx";
        }

        private static string Picker(string page) =>
            Regex.Match(page, "InternalName=\"Athletes\" type=\"text\" name=\"([^\"]+)\" value=\"([^\"]*)\"").Groups[2].Value;

        private static string Error(string page) =>
            Regex.Match(page, "_ErrorMessage\"[^>]*>(.*?)</span>").Groups[1].Value;

        private string Visit()
        {
            using (var client = new HttpClient())
                return client.GetStringAsync(_pageUrl).Result;
        }

        /// <summary>Opens the page, enters the text in the picker and presses Save.</summary>
        private string Save(string pickerText)
        {
            using (var client = new HttpClient())
            {
                string page = client.GetStringAsync(_pageUrl).Result;
                var form = new Dictionary<string, string>();
                foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                    form[hidden.Groups[1].Value] = hidden.Groups[2].Value;
                // The text box key is read from the page's name attribute rather than fixed, since
                // the rendered name is generated by the page.
                form[Regex.Match(page, "InternalName=\"Athletes\" type=\"text\" name=\"([^\"]+)\"").Groups[1].Value] = pickerText;
                // Sending the submit button's name with the value Save tells ASP.NET which button
                // raised the postback.
                form[Regex.Match(page, "type=\"submit\" name=\"([^\"]+)\" value=\"Save\"").Groups[1].Value] = "Save";
                var answer = client.PostAsync(_pageUrl, new FormUrlEncodedContent(form)).Result;
                Assert.True(answer.IsSuccessStatusCode);
                return answer.Content.ReadAsStringAsync().Result;
            }
        }

        [Fact]
        public void FirstVisitShowsThePickerWithoutError()
        {
            string page = Visit();
            Assert.Contains("title=\"Athletes\"", page);
            Assert.Equal("", Error(page));
        }

        [Fact]
        public void SavedTermBecomesTheDefault()
        {
            Assert.Equal("", Error(Save(ValidTerm)));
            // The stored default comes back with a -1;# prefix and the GUID in lower case.
            Assert.Equal("-1;#Usain Bolt|846cc970-1574-4c9b-8359-00b2194b478c", Picker(Visit()));
        }

        [Fact]
        public void SavingAgainStoresTheNewDefault()
        {
            Save(ValidTerm);
            Assert.Equal("", Error(Save("Serena Williams|87e0a4bc-8a49-480c-923b-230256d785cb")));
            Assert.Equal("-1;#Serena Williams|87e0a4bc-8a49-480c-923b-230256d785cb", Picker(Visit()));
        }

        [Fact]
        public void FreeTextIsRefusedAndClearsTheDefault()
        {
            Save(ValidTerm);
            Assert.Equal("Creating a new value is not allowed in the 'Athletes' field, please select from the existing terms.<br />", Error(Save("Somebody")));
            // Refused free text also clears the previously saved default, so the picker renders
            // with an empty value.
            Assert.Equal("", Picker(Visit()));
        }
    }
}
