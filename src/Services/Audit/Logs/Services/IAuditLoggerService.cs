/*
 * Return type of AuditLoggerServiceResolver; DataBaseLoggerService and TableStorageLoggerService
 * implement it.
 */
namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services
{
    public interface IAuditLoggerService
    {
    }
}
