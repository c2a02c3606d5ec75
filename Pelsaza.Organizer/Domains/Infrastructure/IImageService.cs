/*
 * Saves image bytes for a real estate's Id, flagged as a floor plan or not.
 */
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains.Infrastructure
{
    public interface IImageService
    {
        Task<bool> SaveImageAsync(byte[] image, string realEstateId, bool isFloorPlan);
    }
}
