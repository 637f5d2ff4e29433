/*
 * Formats a Guid as a URN: urn:uuid: followed by the hyphenated Guid text.
 */
namespace Prilaria.Eau
{
    using System;

    public static class GuidExtensions
    {
        public static string ToUrnUuid(this Guid guid)
        {
            return "urn:uuid:" + guid.ToString();
        }
    }
}
