using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    /// <summary>
    /// Provides a mock service for recognizing speech
    /// </summary>
    public class SpeechServiceMock : ISpeechService
    {
        /// <summary>
        /// Returns a fixed recognition result regardless of the given stream
        /// </summary>
        /// <param name="fileStream">The stream with data to be interpreted.</param>
        /// <param name="sampleRateHertz">The recording frequency of the stream.</param>
        /// <returns>An array of recognized speech with probability for success</returns>
        public Task<List<SpeechResult>> RecognizeSpeechAsync(Stream fileStream, int sampleRateHertz)
        {
            // A single result with a single alternative, returned at once; the stream is not read
            // and the sample rate is ignored, so tests see identical output every time.
            return Task.FromResult(new List<SpeechResult>
            {
                new SpeechResult
                {
                    Alternatives = new List<Alternative>
                    {
                        new Alternative
                        {
                            // A high fixed confidence, so any code that filters on confidence will
                            // accept this alternative.
                            Confidence = 0.991,
                            Transcript = "Lorem Ipsum is simply dummy text of the printing and " +
                                "typesetting industry. Lorem Ipsum has been the industry's standard " +
                                "dummy text ever since the 1500s, when an unknown printer took a " +
                                "galley of type and scrambled it to make a type specimen book."
                        }
                    }
                }
            });
        }
    }
}
