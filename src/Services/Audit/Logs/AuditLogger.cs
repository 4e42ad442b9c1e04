/*
 * Implements IAuditLogger, which declares no members, and adds none itself.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs
{
    public class AuditLogger : IAuditLogger
    {
    }
}
