/*
 * Declares no members; the ThemeManagerFactory class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.Theme
{
    public interface IThemeManagerFactory
    {
    }
}
