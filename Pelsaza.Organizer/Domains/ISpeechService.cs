/*
 * Turns an audio stream with a given sample rate in hertz into speech recognition results.
 */
using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    public interface ISpeechService
    {
        Task<List<SpeechResult>> RecognizeSpeechAsync(Stream fileStream, int sampleRateHertz);
    }
}
