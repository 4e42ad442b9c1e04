/*
 * Declares no members; InternalResourcesManagerFactory is the class that implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.InternalResources
{
    public interface IInternalResourcesFactory
    {
    }
}
