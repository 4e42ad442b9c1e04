/*
 * Implements IInternalResourcesFactory, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.InternalResources;

namespace Prirenor.Cloud.Sites.Services.Logic.InternalResources
{
    public class InternalResourcesManagerFactory : IInternalResourcesFactory
    {
    }
}
