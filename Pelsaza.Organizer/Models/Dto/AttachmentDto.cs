/*
 * Names an attachment's owner id, owner type and attachment kind, without any file content.
 */
namespace Pelsaza.Organizer.Models.Dto
{
    public class AttachmentDto
    {
        public string ObjectId { get; set; }
        public string ObjectType { get; set; }
        public string AttachmentType { get; set; }
    }
}
