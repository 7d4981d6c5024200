// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): enums the callers name.
namespace TaxCollectData.Library.Enums;

public enum ClientType
{
    SelfManagement,
    Dongle
}
