using Prirenor.Cloud.Sites.Services.Interfaces;

namespace Prirenor.Cloud.Sites.Services.Util
{
    public class SitesCatalogCommon : ISitesCatalogCommon
    {
    }
}
