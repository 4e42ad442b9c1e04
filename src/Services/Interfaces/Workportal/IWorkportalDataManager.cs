/*
 * Declares no members; the WorkportalDataManager class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.Workportal
{
    public interface IWorkportalDataManager
    {
    }
}
