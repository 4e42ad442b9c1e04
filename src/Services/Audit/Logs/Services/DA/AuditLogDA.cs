/*
 * Implements IAuditLogDA, an interface with no members, adding none itself.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA
{
    public class AuditLogDA : IAuditLogDA
    {
    }
}
