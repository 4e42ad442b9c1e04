namespace Prirenor.Cloud.Sites.Services.Audit.Logs.Services
{
    /// <summary>
    /// Gives the audit log backend registered under the key
    /// </summary>
    public delegate IAuditLoggerService AuditLoggerServiceResolver(string key);
}
