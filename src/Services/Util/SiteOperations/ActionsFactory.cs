using Prirenor.Cloud.Sites.Services.Interfaces.SiteOperations;

namespace Prirenor.Cloud.Sites.Services.Util.SiteOperations
{
    public class ActionsFactory : IActionsFactory
    {
    }
}
