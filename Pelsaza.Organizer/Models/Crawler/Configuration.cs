/*
 * Settings for the crawler: the base URL, the query path, the category URLs, the first-page and
 * next-page strings, and a concurrency count.
 */
namespace Pelsaza.Organizer.Models.Crawler
{
    public class Configuration
    {
        public string BaseUrl { get; set; }
        public string QueryPath { get; set; }
        public string[] CategoryUrls { get; set; }
        public string InitialPage { get; set; }
        public string NextPage { get; set; }
        public int NumberOfConcurrency { get; set; }
    }
}
