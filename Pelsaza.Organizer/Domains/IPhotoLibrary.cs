using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    /// <summary>
    /// The phone's photo library; the platform head registers it in DependencyService.
    /// </summary>
    public interface IPhotoLibrary
    {
        Task<bool> SavePhotoAsync(byte[] data, string folder, string filename);
    }
}
