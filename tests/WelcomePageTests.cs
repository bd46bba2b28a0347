/*
 * Fetches the welcome page of the shared running site. It checks that the tag line renders as one
 * TagLine span broken by a <br />.
 */
using System.Net.Http;
using Xunit;

namespace QuataTor.Tests
{
    [Collection("Site")]
    public class WelcomePageTests
    {
        private readonly SiteFixture _site;

        public WelcomePageTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public void TagLineIsShownOnTwoLines()
        {
            using (var client = new HttpClient())
            {
                string page = client.GetStringAsync(_site.BaseUrl + "WelcomePage/DocSetHomePage.aspx").Result;
                Assert.Contains("<span id=\"TagLine\">More Fun with <br />QuataTor!</span>", page);
            }
        }
    }
}
