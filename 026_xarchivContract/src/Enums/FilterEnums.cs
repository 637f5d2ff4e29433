/*
 * Defines enums that carry display text in Description attributes; MediDokGender also carries wire
 * names in EnumMember attributes that do not always match the member names.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace x.archiv.Contract.Enums
{
    /// <summary>
    /// Numbering starts at 1, so default(MediDokGender) is 0 and matches no member.
    /// </summary>
    public enum MediDokGender
    {
        [Description("nicht spezifiziert")]
        [EnumMember(Value = "unspecified")]
        Unspecified = 1,
        [Description("unbekant")]
        [EnumMember(Value = "U")]
        U = 2,
        [Description("Männlich")]
        [EnumMember(Value = "M")]
        M = 3,
        /// <summary>
        /// The member is named F but serializes as "W", so code that reads enum names and code that
        /// reads EnumMember values see different text.
        /// </summary>
        [Description("Weiblich")]
        [EnumMember(Value = "W")]
        F = 4,
        [Description("unbestimmt")]
        [EnumMember(Value = "o")]
        O = 5
    }

    public enum PvsType
    {
        [Description("nicht spezifiziert")]
        None = 0,
        [Description("x.concept")]
        Concept = 1,
        [Description("x.comfort")]
        Comfort = 2,
        [Description("x.isynet")]
        Isynet = 3,
        [Description("x.easymed")]
        Easymed = 4,
        [Description("EL")]
        EL = 5,
        [Description("Dummy")]
        Dummy = 6,
    }

    /// <summary>
    /// Its members pick the field that patients are sorted by, not an ascending or descending
    /// order; GetPatientsAsync takes it as its sort argument.
    /// </summary>
    public enum SortDirection
    {
        NameWohnort = 0,
        Name = 1,
        Vorname = 2,
        Geburtsdatum = 3,
        ExterneId = 4,
    }

    /// <summary>
    /// Marked Obsolete, so any use of it raises a compiler warning.
    /// </summary>
    [Obsolete("Wird nur noch für das Laden alter Daten verwendet")]
    public enum DateType
    {
        ExaminationDate,
        SaveDate,
    }
}
