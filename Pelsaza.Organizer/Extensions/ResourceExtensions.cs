using System;
using System.Reflection;
using SkiaSharp;

namespace Pelsaza.Organizer.Extensions
{
    public static class ResourceExtensions
    {
        /// <summary>
        /// Decodes a bitmap embedded in the type's assembly under resourceName.
        /// </summary>
        public static SKBitmap LoadBitmapResource(this Type type, string resourceName)
        {
            using (var stream = type.GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                return SKBitmap.Decode(stream);
            }
        }
    }
}
