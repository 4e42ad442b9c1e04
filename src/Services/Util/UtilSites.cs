using Prirenor.Cloud.Sites.Services.Interfaces;

namespace Prirenor.Cloud.Sites.Services.Util
{
    public class UtilSites : IUtilsSites
    {
    }
}
