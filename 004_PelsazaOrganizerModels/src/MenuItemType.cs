namespace Pelsaza.Organizer.Models
{
    /// <summary>
    /// Side menu destinations; Logout ends the session rather than opening a page.
    /// </summary>
    public enum MenuItemType
    {
        CentralPage,
        Map,
        About,
        PrivacyPolicy,
        Logout
    }
}
