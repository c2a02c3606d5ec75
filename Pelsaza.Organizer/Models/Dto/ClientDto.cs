namespace Pelsaza.Organizer.Models.Dto
{
    /// <summary>
    /// A client by Id, or a new client by name, phone and email.
    /// </summary>
    public class ClientDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
