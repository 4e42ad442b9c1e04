/*
 * Implements ISiteOperations, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.SiteOperations;

namespace Prirenor.Cloud.Sites.Services.Logic.SiteOperations
{
    public class SiteOperations : ISiteOperations
    {
    }
}
