namespace Prirenor.Cloud.Sites.Services
{
    /// <summary>
    /// Settings of the section Features
    /// </summary>
    public class Features
    {
    }
}
