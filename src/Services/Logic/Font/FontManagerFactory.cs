/*
 * Implements IFontManagerFactory, which declares no members, and adds none itself.
 */
using Prirenor.Cloud.Sites.Services.Interfaces.Font;

namespace Prirenor.Cloud.Sites.Services.Logic.Font
{
    public class FontManagerFactory : IFontManagerFactory
    {
    }
}
