/*
 * Build and API environment keys, each equal to its own property name (for example "StagingApi"),
 * plus the audio note filename.
 */
namespace Pelsaza.Organizer.Models
{
    public static class Constants
    {
        public static string DebugBuild => nameof(DebugBuild);
        public static string ReleaseBuild => nameof(ReleaseBuild);

        public static string StagingApi => nameof(StagingApi);
        public static string ProdApi => nameof(ProdApi);

        public static string AudioFilename => "note.wav";
    }
}
