/*
 * String constants for attachment kinds; each value equals its own name, for example "Sketch".
 */
using System;

namespace Pelsaza.Organizer.Models.Enum
{
    public class AttachmentTypes
    {
        public const string Sketch = nameof(Sketch);
        public const string Image = nameof(Image);
        public const string Other = nameof(Other);
    }
}
