/*
 * Lists the MediDok features and maps each one to a short action id string through the ToActionId
 * extension method.
 */
using System;
using x.archiv.Contract.Dtos;

namespace x.archiv.Contract.Enums
{
    public enum MediDokFeature
    {
        /// <summary>
        /// Unset is the zero value, so a default MediDokFeature maps to admit.
        /// </summary>
        Unset,
        MediDok,
        TwainImport,
        DateiImport,
        Dokumenteneingang,
        GrabberImport,
        FtpImport,
        FaxImport,
        EmailImport,
        CdImport,
        DicomWorklist,
        EFormsUebergabe
    }

    public static class MediDokFeatureExtensions
    {
        /// <summary>
        /// Unset and MediDok both map to admit, so the mapping can't be reversed; each other member
        /// has its own id, and any value without a case, e.g. (MediDokFeature)99 or a newly added
        /// member, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToActionId(this MediDokFeature feature)
        {
            return feature switch
            {
                MediDokFeature.Unset => "admit",
                MediDokFeature.MediDok => "admit",
                MediDokFeature.TwainImport => "scan",
                MediDokFeature.DateiImport => "file",
                MediDokFeature.Dokumenteneingang => "inbox",
                MediDokFeature.GrabberImport => "video",
                MediDokFeature.FtpImport => "ftp",
                MediDokFeature.FaxImport => "fax",
                MediDokFeature.EmailImport => "mail",
                MediDokFeature.CdImport => "dicom",
                MediDokFeature.DicomWorklist => "worklist",
                MediDokFeature.EFormsUebergabe => "eforms",
                _ => throw new ArgumentOutOfRangeException(nameof(feature), feature, "Unbekanntes Feature")
            };
        }
    }
}
