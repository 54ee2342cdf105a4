using System.Net;
using Xunit;

namespace AltaRio.Tests
{
    public class Smoke
    {
        [Fact]
        public void ServicesAnswerUnknownHostsWith404()
        {
            TestEnvironment.Start();
            var request = (HttpWebRequest)WebRequest.Create(TestEnvironment.ServicesUrl + "/nowhere.example/x");
            var exc = Assert.Throws<WebException>(() => request.GetResponse());
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)exc.Response).StatusCode);
        }
    }
}
