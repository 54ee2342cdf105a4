using System.Collections.Generic;
using System.Linq;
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
            return Send(commandName, new Dictionary<string, string>(parameters) { ["accesstoken"] = accessToken });
        }

        /// <summary>Runs a command on the application's own subscription (no user token).</summary>
        public Response ExecuteCommand(string commandName, Dictionary<string, string> parameters)
        {
            return Send(commandName, new Dictionary<string, string>(parameters));
        }

        private Response Send(string commandName, Dictionary<string, string> form)
        {
            form["app_api_key"] = _applicationId;
            form["cmd"] = commandName;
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

        /// <summary>The rows of a named DataTable, each as its "|"-separated values by header.</summary>
        public List<Dictionary<string, string>> GetTable(string name)
        {
            XElement table = _result.Element("DataTables")?.Elements("DataTable").FirstOrDefault(t => (string)t.Attribute("Name") == name);
            if (table == null)
            {
                return new List<Dictionary<string, string>>();
            }
            string[] headers = ((string)table.Attribute("Headers")).Split('|');
            return table.Elements("Row")
                .Select(row => headers.Zip(row.Value.Split('|'), (header, value) => new { header, value }).ToDictionary(x => x.header, x => x.value))
                .ToList();
        }
    }
}
