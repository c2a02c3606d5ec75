/*
 * Directions in which gradient colors are stacked: the four sides and the four corners.
 */
namespace Pelsaza.Organizer.Models
{
    public enum GradientColorStackMode
    {
        ToRight,
        ToLeft,
        ToTop,
        ToBottom,
        ToTopLeft,
        ToTopRight,
        ToBottomLeft,
        ToBottomRight
    }
}
