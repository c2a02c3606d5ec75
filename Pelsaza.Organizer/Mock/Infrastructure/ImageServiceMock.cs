/*
 * Simulates an image save: waits one second and reports success, ignoring the bytes, estate id and
 * floor-plan flag.
 */
using Pelsaza.Organizer.Domains.Infrastructure;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock.Infrastructure
{
    public class ImageServiceMock : IImageService
    {
        public async Task<bool> SaveImageAsync(byte[] image, string realEstateId, bool isFloorPlan = false)
        {
            await Task.Delay(1000);
            return true;
        }
    }
}
