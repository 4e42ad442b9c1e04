/*
 * Declares no members; the AuditLogger class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs
{
    public interface IAuditLogger
    {
    }
}
