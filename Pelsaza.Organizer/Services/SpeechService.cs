/*
 * Sends a recorded audio stream for speech recognition. The stream is read fully into memory,
 * compressed with the Compress extension, and posted as a multipart form together with the sample
 * rate as JSON. The server's reply is deserialized into a list of speech results.
 */
using Pelsaza.Organizer.Common.Utilities;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.WebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class SpeechService : BaseHttpService, ISpeechService
  {
    public SpeechService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<List<SpeechResult>> RecognizeSpeechAsync(Stream fileStream, int sampleRateHertz)
    {
      var endpoint = ConfigurationManager.Endpoints.SpeechToText;
      var requestUri = BaseAddress + endpoint;

      byte[] bytes;
      // Copies the stream in 16 KB chunks until Read returns 0. Reading starts at the stream's
      // current position, and the stream is neither rewound nor disposed here.
      byte[] buffer = new byte[16 * 1024];
      using (var memoryStream = new MemoryStream())
      {
        int read;
        while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
        {
          memoryStream.Write(buffer, 0, read);
        }
        bytes = memoryStream.ToArray();
      }

      var compressedData = bytes.Compress();
      var multipartRequest = new MultipartFormDataContent();
      multipartRequest.Add(new ByteArrayContent(compressedData, 0, compressedData.Length), "audio", "audio.wav");
      // The sample rate goes as an unnamed JSON part; for example, 16000 is sent as
      // {"SampleRateHertz":16000}.
      multipartRequest.Add(new StringContent(JsonConvert.SerializeObject(new { SampleRateHertz = sampleRateHertz })));

      // Any failure yields null, not an empty list.
      return await HttpClientService.MakeRequestAsync<List<SpeechResult>>(HttpMethod.Post, requestUri, multipartRequest, true);
    }
  }
}
