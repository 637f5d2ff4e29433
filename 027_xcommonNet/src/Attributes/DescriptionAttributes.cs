using System;

namespace x.common.Net.Attributes
{
    /// <summary>
    /// Kurzbeschreibung eines Enum-Werts (siehe DescriptionHelper).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ShortDescriptionAttribute : Attribute
    {
        public ShortDescriptionAttribute(string description) { Description = description; }

        public string Description { get; }
    }

    /// <summary>
    /// Sehr kurze Beschreibung eines Enum-Werts (siehe DescriptionHelper).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class UltraShortDescriptionAttribute : Attribute
    {
        public UltraShortDescriptionAttribute(string description) { Description = description; }

        public string Description { get; }
    }

    /// <summary>
    /// Plural-Form der Beschreibung eines Enum-Werts (siehe DescriptionHelper).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionPluralAttribute : Attribute
    {
        public DescriptionPluralAttribute(string descriptionPlural) { DescriptionPlural = descriptionPlural; }

        public string DescriptionPlural { get; }
    }
}
