using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using System;

namespace BrareRex
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://namespace.valvovo.nl/examn/publicService", ConfigurationName = "IpublicServiceSoap")]
    public interface PublicServiceSoap
    {

        [System.ServiceModel.OperationContractAttribute(Action = "http://namespace.valvovo.nl/examn/publicService/LoginUserPassword", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        int LoginUserPassword(string username, string passwordHash, string dns, string loginMethod, string impersonateUsername);

        [System.ServiceModel.OperationContractAttribute(Action = "http://namespace.valvovo.nl/examn/publicService/GetSessionChallenge", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        string GetSessionChallenge();
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PublicServiceSoapClient : System.ServiceModel.ClientBase<PublicServiceSoap>, PublicServiceSoap
    {

        public PublicServiceSoapClient()
        {
        }

        public PublicServiceSoapClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public PublicServiceSoapClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public PublicServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public PublicServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public int LoginUserPassword(string username, string passwordHash, string dns)
        {
            return LoginUserPassword(username, passwordHash, dns, "examn", null);
        }

        public int LoginUserPassword(string username, string passwordHash, string dns, string loginMethod, string impersonateUsername)
        {
            return base.Channel.LoginUserPassword(username, passwordHash, dns, loginMethod, impersonateUsername);
        }

        public string GetSessionChallenge()
        {
            return base.Channel.GetSessionChallenge();
        }
    }
}
