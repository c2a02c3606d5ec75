/*
 * Speech recognition reply holding a list of transcript alternatives with their confidences.
 */
using System.Collections.Generic;

namespace Pelsaza.Organizer.Models
{
    public class SpeechResult
    {
        public List<Alternative> Alternatives { get; set; }
    }
}
