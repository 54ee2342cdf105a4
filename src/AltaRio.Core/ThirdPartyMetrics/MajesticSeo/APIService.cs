using System.Collections.Generic;
using System.Xml.Linq;

namespace AltaRio.Core.ThirdPartyMetrics.MajesticSeo
{
    /// <summary>
    /// Majestic's command API: the application's key, the command and its parameters are posted to
    /// the endpoint, which answers with an XML Result (Code, ErrorMessage, GlobalVars).
    /// </summary>
    public class APIService
    {
        private readonly string _applicationId;
        private readonly string _endpoint;

        public APIService(string applicationId, string endpoint)
        {
            _applicationId = applicationId;
            _endpoint = endpoint;
        }

        /// <summary>Runs a command for the user whose OpenApps access token is given.</summary>
        public Response ExecuteOpenAppRequest(string commandName, Dictionary<string, string> parameters, string accessToken)
        {
            var form = new Dictionary<string, string>(parameters)
            {
                ["app_api_key"] = _applicationId,
                ["cmd"] = commandName,
                ["accesstoken"] = accessToken,
            };
            ServiceAnswer answer = ServiceHttp.Post(_endpoint, ServiceHttp.Form(form), "application/x-www-form-urlencoded");
            return new Response(XElement.Parse(answer.Body));
        }
    }

    /// <summary>One Result from Majestic.</summary>
    public class Response
    {
        private readonly XElement _result;

        public Response(XElement result)
        {
            _result = result;
        }

        public string GetCode()
        {
            return (string)_result.Attribute("Code");
        }

        public bool IsOK()
        {
            return GetCode() == "OK";
        }

        public string GetErrorMessage()
        {
            return (string)_result.Attribute("ErrorMessage");
        }

        /// <summary>A global variable of the Result, or null when it has none by that name.</summary>
        public string GetParamForName(string name)
        {
            return (string)_result.Element("GlobalVars")?.Attribute(name);
        }
    }
}
