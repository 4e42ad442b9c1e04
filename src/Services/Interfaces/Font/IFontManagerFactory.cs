/*
 * Declares no members; the FontManagerFactory class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces.Font
{
    public interface IFontManagerFactory
    {
    }
}
