/*
 * Holds one transcript candidate and its confidence score, listed inside a SpeechResult.
 */
namespace Pelsaza.Organizer.Models
{
    public class Alternative
    {
        public string Transcript { get; set; }

        public double Confidence { get; set; }
    }
}
