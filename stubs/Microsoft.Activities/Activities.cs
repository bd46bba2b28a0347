// Stand-in for Workflow Manager's activities: a JSON value (parsed by Newtonsoft.Json), an HTTP
// request through WebRequest, and the reading of a JSON value's properties by path.
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Markup;
using Newtonsoft.Json.Linq;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/workflow/2012/07/xaml/activities", "Microsoft.Activities")]

namespace Microsoft.Activities
{
    /// <summary>A JSON value.</summary>
    public sealed class DynamicValue
    {
        private readonly JToken _value;

        private DynamicValue(JToken value)
        {
            _value = value;
        }

        internal static DynamicValue Parse(string json) => new DynamicValue(JToken.Parse(json));

        /// <summary>The value at a path such as "d/ContactName", or null where the path leads nowhere.</summary>
        internal JToken Select(string path) =>
            path.Split('/').Aggregate(_value, (token, name) => (token as JObject)?[name]);
    }

    /// <summary>Sends an HTTP request and reads the JSON answer, whatever its status.</summary>
    public sealed class HttpSend : CodeActivity
    {
        public string Method { get; set; } = "GET";

        public InArgument<string> Uri { get; set; }

        public OutArgument<DynamicValue> ResponseContent { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var request = WebRequest.Create(Uri.Get(context));
            request.Method = Method;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string body = reader.ReadToEnd();
                ResponseContent?.Set(context, DynamicValue.Parse(body.Length == 0 ? "null" : body));
            }
        }
    }

    /// <summary>Copies the Source value's properties, each named by its path, into the out arguments.</summary>
    public sealed class GetDynamicValueProperties : CodeActivity
    {
        public InArgument<DynamicValue> Source { get; set; }

        public IDictionary<string, OutArgument> Properties { get; } = new Dictionary<string, OutArgument>();

        protected override void Execute(CodeActivityContext context)
        {
            var source = Source.Get(context);
            foreach (var property in Properties)
            {
                var value = source?.Select(property.Key);
                if (value != null && value.Type != JTokenType.Null)
                    property.Value.Set(context, value.ToObject(property.Value.ArgumentType));
            }
        }
    }
}
