/*
 * Implements ISitesManager, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces;

namespace Prirenor.Cloud.Sites.Services.Logic
{
    public class SitesManager : ISitesManager
    {
    }
}
