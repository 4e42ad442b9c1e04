/*
 * Declares no members; the LoggerManager class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.Logger
{
    public interface ILoggerManager
    {
    }
}
