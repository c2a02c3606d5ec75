namespace Pelsaza.Organizer.ViewModels.FloorPlan.Scale
{
    /// <summary>
    /// What TouchManipulationManager lets the fingers do.
    /// </summary>
    public enum TouchManipulationMode
    {
        None,
        IsotropicScale,
        AnisotropicScale,
        ScaleRotate,
        ScaleDualRotate,
    }
}
