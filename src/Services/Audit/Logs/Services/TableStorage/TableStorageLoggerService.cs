/*
 * The IAuditLoggerService implementation that the tests expect for resolver key TableStorage.
 */
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services;

namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services.TableStorage
{
    public class TableStorageLoggerService : IAuditLoggerService
    {
    }
}
