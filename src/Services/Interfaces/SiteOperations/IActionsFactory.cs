/*
 * Declares no members; the ActionsFactory class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.SiteOperations
{
    public interface IActionsFactory
    {
    }
}
