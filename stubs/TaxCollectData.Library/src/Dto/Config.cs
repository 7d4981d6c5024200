// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): signing and client settings.
namespace TaxCollectData.Library.Dto.Config
{
    public class SignatoryConfig
    {
        public SignatoryConfig(string privateKey, string certificate = null)
        {
            PrivateKey = privateKey;
            Certificate = certificate;
        }

        public string PrivateKey { get; }
        public string Certificate { get; }
    }
}

namespace TaxCollectData.Library.Dto.Properties
{
    using TaxCollectData.Library.Enums;

    public class NormalProperties
    {
        public NormalProperties(ClientType clientType, string apiVersion = null)
        {
            ClientType = clientType;
            ApiVersion = apiVersion;
        }

        public ClientType ClientType { get; }
        public string ApiVersion { get; }
    }
}
