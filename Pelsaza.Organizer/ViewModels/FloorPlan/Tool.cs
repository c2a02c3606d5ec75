using System.ComponentModel.DataAnnotations;

namespace Pelsaza.Organizer.ViewModels.FloorPlan
{
    /// <summary>
    /// The sketch's tools; the page title shows the active tool's Display name.
    /// </summary>
    public enum Tool
    {
        [Display(Name = "Избор")]
        Select,
        [Display(Name = "Стаи")]
        Rooms,
        [Display(Name = "Прозорци")]
        Windows,
        [Display(Name = "Врати")]
        Doors,
        [Display(Name = "Стени")]
        Walls,
        [Display(Name = "Шкафове")]
        Cabinets,
        [Display(Name = "Дъги")]
        Arcs,
        [Display(Name = "Текст")]
        Text,
        [Display(Name = "Размери")]
        Measurement,
        [Display(Name = "Мащаб")]
        Scale,
    }
}
