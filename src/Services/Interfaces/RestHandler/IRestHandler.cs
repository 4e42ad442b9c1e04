/*
 * Declares no members; the RestHandler class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.RestHandler
{
    public interface IRestHandler
    {
    }
}
