/*
 * The IAuditLoggerService implementation that the tests expect for resolver key DataBase.
 */
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services;

namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA
{
    public class DataBaseLoggerService : IAuditLoggerService
    {
    }
}
