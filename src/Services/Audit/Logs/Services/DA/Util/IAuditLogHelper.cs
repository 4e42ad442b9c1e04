/*
 * Declares no members; the AuditLogHelper class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA.Util
{
    public interface IAuditLogHelper
    {
    }
}
