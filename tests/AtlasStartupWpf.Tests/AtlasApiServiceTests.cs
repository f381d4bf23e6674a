using System;
using System.Configuration;
using AtlasPlatform;
using AtlasStandIn;
using AtlasStartupWpf;
using Xunit;

namespace AtlasStartupWpf.Tests
{
    // Against the API stand-in (stubs/AtlasStandIn), started here at the address in App.config.
    public class AtlasApiServiceTests
    {
        static ApiStandIn StartApi(int credits)
        {
            ApiStandIn api = new ApiStandIn(new Uri(ConfigurationManager.AppSettings["AtlasApiBase"]).Port, "1.3.0", credits);
            api.Start();
            return api;
        }

        [Fact]
        public void AskCarriesQuestionAndEveryAppsMemory_ThenRunsOutOfCredits()
        {
            AtlasAI.Initialize("atlas-guardian");
            AtlasAI.Remember("lastAlert", "new startup item");
            AtlasAI.Initialize("atlas-startup");
            using (StartApi(2))
            {
                AtlasAiResult r = AtlasAI.Ask("", "Why is sign-in slow?", "Page: Speed");
                Assert.True(r.Success, r.Error);
                Assert.Contains("Why is sign-in slow?", r.Reply);
                Assert.Contains("Page: Speed", r.Reply);
                Assert.Contains("atlas-guardian.lastAlert: new startup item", r.Reply);
                Assert.Equal(1, r.CreditsLeft);
                Assert.Equal(0, AtlasAI.Ask("", "And now?", "").CreditsLeft);

                AtlasAiResult refused = AtlasAI.Ask("", "One more?", "");
                Assert.False(refused.Success);
                Assert.Contains("credits", refused.Error);
            }
        }

        [Fact]
        public void VersionComesFromTheApi_AndNothingAnswersOnceItStops()
        {
            using (StartApi(0))
                Assert.Equal("1.3.0", AtlasApiService.LatestVersion("atlas-startup"));

            AtlasAiResult r = AtlasAI.Ask("", "Hello?", "");
            Assert.False(r.Success);
            Assert.NotEmpty(r.Error);
            Assert.Null(AtlasApiService.LatestVersion("atlas-startup"));
        }
    }
}
