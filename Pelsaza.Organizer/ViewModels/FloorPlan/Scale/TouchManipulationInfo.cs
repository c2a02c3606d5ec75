namespace Pelsaza.Organizer.ViewModels.FloorPlan.Scale
{
    using SkiaSharp;

    /// <summary>
    /// Object to hold touch and manipulation info
    /// </summary>
    internal class TouchManipulationInfo
    {
        /// <summary>
        /// Gets or sets the PreviousPoint value
        /// </summary>
        public SKPoint PreviousPoint { get; set; }

        /// <summary>
        /// Gets or sets the NewPoint value
        /// </summary>
        public SKPoint NewPoint { get; set; }
    }
}
