// Stand-in for the maker's licence servers: the SOAP 1.1 (document/literal, wrapped) answers of the registration
// service (RegService.Service) and the account service (015's UserService). Every licence operation refuses.
using System;
using System.IO;
using System.Xml;

namespace Licence
{
    static class Soap
    {
        const string EnvelopeNs = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// Why everything is refused; the pages show it inside their own failure messages.
        /// </summary>
        const string Reason = "本机无法连接软件厂商的注册服务器";

        /// <summary>
        /// Builds the response envelope for the operation named by the SOAPAction; fault is set when the answer is a
        /// SOAP fault (unknown operation, or a request that is not a SOAP envelope).
        /// </summary>
        public static string Answer(string action, byte[] body, out bool fault)
        {
            XmlDocument request = new XmlDocument();
            XmlElement call = null;
            try
            {
                request.Load(new MemoryStream(body));
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", EnvelopeNs);
                call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns) as XmlElement;
            }
            catch (XmlException)
            {
            }
            string name = action.Substring(action.LastIndexOf('/') + 1);
            if (call == null)
                return Fault("soap:Client", "The request is not a SOAP 1.1 envelope.", out fault);

            XmlDocument response = new XmlDocument();
            XmlElement envelope = response.CreateElement("soap", "Envelope", EnvelopeNs);
            response.AppendChild(envelope);
            XmlElement result = response.CreateElement(name + "Response", call.NamespaceURI);
            envelope.AppendChild(response.CreateElement("soap", "Body", EnvelopeNs)).AppendChild(result);
            switch (name)
            {
                case "GetUserInfo":
                case "GetUserInfo1":
                case "QueryUserInfo":
                case "GetEncodeUserInfo":
                    // No such user or account: the result element is left out, which the client reads as null.
                    break;
                case "NewRegister":
                case "Recharge":
                    // The pages split the answer on '|': "true" in front means success, the part after it is shown.
                    AddResult(result, name, "false|" + Reason);
                    break;
                case "Bind":
                    AddResult(result, name, "绑定失败：" + Reason);
                    break;
                case "UnchainBind":
                    AddResult(result, name, "解绑失败：" + Reason);
                    break;
                case "Register":
                case "Unregister":
                    // The ref parameters come back as sent, with RegInfo.Error saying why.
                    AddResult(result, name, "false");
                    foreach (XmlElement parameter in call.SelectNodes("*"))
                    {
                        XmlElement copy = (XmlElement)result.AppendChild(response.ImportNode(parameter, true));
                        if (parameter.LocalName == "regInfo")
                            SetError(copy);
                    }
                    break;
                case "GetNowDate":
                    AddResult(result, name, XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
                    break;
                default:
                    return Fault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: " + action + ".", out fault);
            }
            fault = false;
            return response.OuterXml;
        }

        static void AddResult(XmlElement response, string name, string value)
        {
            response.AppendChild(response.OwnerDocument.CreateElement(name + "Result", response.NamespaceURI)).InnerText = value;
        }

        /// <summary>
        /// Sets RegInfo.Error, the last field of the type, keeping the order the client's serializer reads.
        /// </summary>
        static void SetError(XmlElement regInfo)
        {
            XmlElement error = null;
            foreach (XmlElement field in regInfo.SelectNodes("*"))
                if (field.LocalName == "Error")
                    error = field;
            if (error == null)
                error = (XmlElement)regInfo.AppendChild(regInfo.OwnerDocument.CreateElement("Error", regInfo.NamespaceURI));
            error.InnerText = "（" + Reason + "）";
        }

        static string Fault(string code, string message, out bool fault)
        {
            fault = true;
            return "<soap:Envelope xmlns:soap=\"" + EnvelopeNs + "\"><soap:Body><soap:Fault><faultcode>" + code
                + "</faultcode><faultstring>" + System.Security.SecurityElement.Escape(message) + "</faultstring><detail /></soap:Fault></soap:Body></soap:Envelope>";
        }
    }
}
