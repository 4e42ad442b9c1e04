/*
 * Implements IWorkportalDataManager, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.Workportal;

namespace Prirenor.Cloud.Sites.Services.Logic.Workportal
{
    public class WorkportalDataManager : IWorkportalDataManager
    {
    }
}
