/*
 * Uploads one image as an attachment of an ad by posting a multipart form to the SaveImages
 * endpoint through the shared HTTP client. The form carries the object id, the object type, the
 * attachment kind and the PNG bytes. isFloorPlan switches the kind and the file name between
 * sketch and image.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models.Enum;
using Pelsaza.Organizer.WebService;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class ImageService : BaseHttpService, IImageService
  {
    public ImageService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<bool> SaveImageAsync(byte[] image, string realEstateId, bool isFloorPlan)
    {
      var endpoint = ConfigurationManager.Endpoints.SaveImages;
      var requestUri = BaseAddress + endpoint;

      // The content type is always declared as PNG, whatever bytes are passed in. The length comes
      // from the array.
      var content = new ByteArrayContent(image);
      content.Headers.ContentType = MediaTypeHeaderValue.Parse(@"image/png");
      content.Headers.ContentLength = image.Length;

      var multipartContent = new MultipartFormDataContent
      {
        { new StringContent(realEstateId), "ObjectId" },
        { new StringContent(ObjectTypes.Ad), "ObjectType" },
        { new StringContent(isFloorPlan ? AttachmentTypes.Sketch : AttachmentTypes.Image), "AttachmentType" },
        { content, "Blob", $"{(isFloorPlan ? AttachmentTypes.Sketch : AttachmentTypes.Image)}.png" }
      };

      // Setting isMultipart to true makes HttpClientService send this form unchanged. A failed
      // call, or an empty or unparsable body, yields false.
      return await HttpClientService.MakeRequestAsync<bool>(HttpMethod.Post, requestUri, multipartContent, true);
    }
  }
}
