/*
 * Calls the key-lookup, third-party metric and Google clients directly, against the accounts
 * served by the environment that TestEnvironment.Start brings up. Good credentials must give known
 * values. Bad ones must give a failure flag, error text or a zero count. The Google tests also
 * check nested listing and that revoking a stored sign-in breaks a client already in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.Google;
using AltaRio.Core.ThirdPartyMetrics;
using AltaRio.Core.ThirdPartyMetrics.MajesticSeo;
using Xunit;

namespace AltaRio.Tests
{
    /// <summary>The accounts window's and the Google panels' clients, through the services stand-in.</summary>
    public class ClientsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the environment is started before every
        /// test in this class.
        /// </summary>
        public ClientsTests()
        {
            TestEnvironment.Start();
        }

        [Theory]
        [InlineData("my-addr-pass", "alexa-7f3a9c21", "whois-5be80d44")]
        [InlineData("wrong-pass", null, null)]
        public void MyAddrGivesTheAccountsKeysOnlyForItsPassword(string password, string alexaKey, string whoisKey)
        {
            MyAddrClientResponse response = MyAddrClient.GetKeys("seo@example.com", password);

            // Failed must be true exactly when no keys are expected; a wrong password gives null
            // keys and a flag, not an exception.
            Assert.Equal(alexaKey == null, response.Failed);
            Assert.Equal(alexaKey, response.AlexaKey);
            Assert.Equal(whoisKey, response.WhoisKey);
        }

        [Theory]
        [InlineData("mozscape-paid01", "moz-paid-secret", true, null)]
        [InlineData("mozscape-free01", "moz-free-secret", false, null)]
        [InlineData("mozscape-paid01", "wrong-secret", false, "Your authentication failed")]
        public void MozTellsPaidFromFreeAndRefusesAWrongSecret(string accessId, string secretKey, bool paid, string error)
        {
            string errorMessage;
            // IsPaidAccount returns false both for a free account and for a refused secret. Only
            // errorMessage tells the two apart: it is null for the free account.
            bool result = new MozApi.Client(accessId, secretKey).IsPaidAccount(out errorMessage);

            Assert.Equal(paid, result);
            if (error == null)
            {
                Assert.Null(errorMessage);
            }
            else
            {
                Assert.Contains(error, errorMessage);
            }
        }

        [Theory]
        [InlineData("uclassify-read-01", null)]
        [InlineData("wrong-key", "Invalid read API key")]
        public void UClassifyTestClassifiesTheProbePageWithAGoodKey(string key, string error)
        {
            string errorMessage;
            // Test returns true only with a working key, and the service's error text comes back
            // unchanged as errorMessage.
            bool result = UClassifyClient.Test(key, "http://www.uclassify.com/", out errorMessage);

            Assert.Equal(error == null, result);
            Assert.Equal(error, errorMessage);
        }

        [Fact]
        public void AhrefsTestSpendsARowThatSubscriptionInfoReports()
        {
            var client = new AhrefsClient("ahrefs-token-01");
            string errorMessage;
            // The row count read before Test lets the test show that one Test call uses exactly
            // one row.
            long before = client.SubscriptionInfo(out errorMessage);

            Assert.True(client.Test("ahrefs.com", out errorMessage));
            Assert.Null(errorMessage);
            Assert.Equal(before - 1, client.SubscriptionInfo(out errorMessage));
        }

        [Fact]
        public void AhrefsRefusesAWrongToken()
        {
            var client = new AhrefsClient("wrong-token");
            string errorMessage;

            Assert.False(client.Test("ahrefs.com", out errorMessage));
            Assert.Equal("Invalid token", errorMessage);
            // A refused token reports 0 rows rather than throwing.
            Assert.Equal(0, client.SubscriptionInfo(out errorMessage));
        }

        [Theory]
        [InlineData("majestic-token-01", true, "250000")]
        [InlineData("wrong-token", false, null)]
        public void MajesticSubscriptionInfoGivesCreditsForAGoodToken(string token, bool ok, string credits)
        {
            // The constructor key is the same in both cases; only the token passed to
            // ExecuteOpenAppRequest below differs, so the token decides success.
            var api = new APIService("YOUR_MAJESTIC_API_KEY", "http://enterprise.majesticseo.com/api_command");

            Response response = api.ExecuteOpenAppRequest("GetSubscriptionInfo", new Dictionary<string, string> { { "datasource", "fresh" } }, token);

            // For a bad token IsOK is false, the credits parameter reads as null and an error
            // message is present.
            Assert.Equal(ok, response.IsOK());
            Assert.Equal(credits, response.GetParamForName("TotalIndexItemInfoResUnits"));
            Assert.Equal(ok, string.IsNullOrEmpty(response.GetErrorMessage()));
        }

        [Theory]
        [InlineData("copyscape-key-01", 250, null)]
        [InlineData("wrong-key", 0, "Username or API key is incorrect")]
        public void CopyscapeGivesSearchesLeftForGoodCredentials(string key, int searches, string error)
        {
            string errorMessage;
            // A wrong key yields 0 searches together with the error text, not an exception.
            int result = new CopyscapeClient("copyuser", key).SubscriptionInfo(out errorMessage);

            Assert.Equal(searches, result);
            Assert.Equal(error, errorMessage);
        }

        [Fact]
        public void GoogleAnalyticsListsAccountsThenPropertiesThenProfiles()
        {
            var client = new GoogleAnalyticsClient();

            List<NameIdValues> accounts = client.Accounts();
            // Each level is listed with ids from the level above: properties from the first
            // account's id, and profiles from that account id and the first property's id.
            List<NameIdValues> properties = client.WebProperties(accounts[0].Id);
            List<NameIdValues> profiles = client.Profiles(accounts[0].Id, properties[0].Id);

            Assert.Equal(new[] { "41001:Example Shop", "41002:Example Agency" }, accounts.Select(a => a.Id + ":" + a.Name));
            Assert.Equal(new[] { "UA-41001-1", "UA-41001-2" }, properties.Select(p => p.Id));
            Assert.Equal(new[] { "90011:All Web Site Data", "90012:Filtered traffic" }, profiles.Select(p => p.Id + ":" + p.Name));
        }

        [Fact]
        public void GoogleAnalyticsRefusesAnAccountTheUserDoesNotHave()
        {
            // An account id outside the user's list raises InvalidOperationException with a
            // message that mentions permissions.
            var exc = Assert.Throws<InvalidOperationException>(() => new GoogleAnalyticsClient().WebProperties("99999"));

            Assert.Contains("permissions", exc.Message);
        }

        [Fact]
        public void SearchConsoleListsTheVerifiedSites()
        {
            List<string> sites = new GoogleWebmasterTools().Sites();

            Assert.Equal(new[] { "https://shop.example.com/", "sc-domain:example.org" }, sites);
        }

        /// <summary>Disconnect revokes through a new client, as the dashboard does, from the stored sign-in.</summary>
        [Theory]
        [InlineData("analytics")]
        [InlineData("search console")]
        public void RevokeEndsTheSignIn(string service)
        {
            Func<object> connect = () => service == "analytics" ? (object)new GoogleAnalyticsClient() : new GoogleWebmasterTools();
            Action<object> list = c => { if (c is GoogleAnalyticsClient ga) ga.Accounts(); else ((GoogleWebmasterTools)c).Sites(); };
            Action<object> revoke = c => { if (c is GoogleAnalyticsClient ga) ga.Revoke(); else ((GoogleWebmasterTools)c).Revoke(); };

            // The first client lists once so that it holds a working sign-in before another client
            // revokes it.
            object connected = connect();
            list(connected);
            // Revoking through a second client must also end the sign-in that the first client
            // already holds.
            revoke(connect());

            var exc = Assert.Throws<InvalidOperationException>(() => list(connected));
            Assert.Equal("Token has been expired or revoked.", exc.Message);
            // A new client made after the revoke can still list.
            list(connect());
        }
    }
}
