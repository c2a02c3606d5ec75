/*
 * Object type constants; the only value, Ad, equals the string "Ad".
 */
using System;

namespace Pelsaza.Organizer.Models.Enum
{
    public class ObjectTypes
    {
        public const string Ad = nameof(Ad);
    }
}
