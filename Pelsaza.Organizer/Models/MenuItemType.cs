namespace Pelsaza.Organizer.Models
{
    /// <summary>
    /// Side menu destinations; LOGIN ends the session by opening the sign-in page.
    /// </summary>
    public enum MenuItemType
    {
        CENTRAL,
        Map,
        ABOUT,
        PRIVACY_POLICY,
        LOGIN
    }
}
