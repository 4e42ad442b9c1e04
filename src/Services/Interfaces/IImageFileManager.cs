/*
 * Declares no members; the ImageFileManager class is what implements it.
 */
namespace Prirenor.Cloud.Sites.Services.Interfaces
{
    public interface IImageFileManager
    {
    }
}
