/*
 * Implements IRestHandler, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.RestHandler;

namespace Prirenor.Cloud.Sites.Services.Logic.RestHandler
{
    public class RestHandler : IRestHandler
    {
    }
}
