/*
 * Implements IThemeManagerFactory, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.Theme;

namespace Prirenor.Cloud.Sites.Services.Logic.Theme
{
    public class ThemeManagerFactory : IThemeManagerFactory
    {
    }
}
