/*
 * Declares no members; the AuditLogDA class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA
{
    public interface IAuditLogDA
    {
    }
}
