/*
 * Implements ICatalogManager, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces;

namespace Prirenor.Cloud.Sites.Services.Catalog
{
    public class CatalogManager : ICatalogManager
    {
    }
}
