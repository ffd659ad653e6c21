// Stand-in for the Aliyun SMS SDK (Aliyun.Acs.Core, Aliyun.Acs.Dysmsapi) and the MNS base class: an outside
// SMS service that cannot be reached from here. Only the members that api/message.ashx.cs and
// Aliyun/MNS/Model/CreateTopicResponse.cs use. No message is sent: every call answers with a
// ServerException, which the caller already catches.
using System;

namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
        string RegionId { get; }
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }
        public string AccessKeyId { get; private set; }
        public string AccessKeySecret { get; private set; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string accessKeySecret)
        {
            return new DefaultProfile { RegionId = regionId, AccessKeyId = accessKeyId, AccessKeySecret = accessKeySecret };
        }

        public static void AddEndpoint(string endpointName, string regionId, string product, string domain)
        {
        }
    }
}

namespace Aliyun.Acs.Core.Exceptions
{
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }
    }
}

namespace Aliyun.Acs.Core
{
    using Aliyun.Acs.Core.Exceptions;
    using Aliyun.Acs.Core.Profile;

    public class AcsResponse
    {
    }

    public class AcsRequest<T> where T : AcsResponse
    {
    }

    public interface IAcsClient
    {
        T GetAcsResponse<T>(AcsRequest<T> request) where T : AcsResponse;
    }

    public class DefaultAcsClient : IAcsClient
    {
        private readonly IClientProfile profile;

        public DefaultAcsClient(IClientProfile profile)
        {
            this.profile = profile;
        }

        public T GetAcsResponse<T>(AcsRequest<T> request) where T : AcsResponse
        {
            throw new ServerException("The SMS service is not reachable from this site (stand-in).");
        }
    }
}

namespace Aliyun.Acs.Dysmsapi.Model.V20170525
{
    using Aliyun.Acs.Core;

    public class SendSmsResponse : AcsResponse
    {
    }

    public class SendSmsRequest : AcsRequest<SendSmsResponse>
    {
        public string PhoneNumbers { get; set; }
        public string SignName { get; set; }
        public string TemplateCode { get; set; }
        public string TemplateParam { get; set; }
    }
}

namespace Aliyun.MNS.Runtime
{
    public class WebServiceResponse
    {
    }
}
