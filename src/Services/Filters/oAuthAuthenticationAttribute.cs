/*
 * Overrides nothing, so as an action filter it leaves actions unchanged.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Prirenor.Cloud.Sites.Services.Filters
{
    public class oAuthAuthenticationAttribute : ActionFilterAttribute
    {
    }
}
