/*
 * Implements ILoggerManager, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.Logger;

namespace Prirenor.Cloud.Sites.Services.Logger
{
    public class LoggerManager : ILoggerManager
    {
    }
}
