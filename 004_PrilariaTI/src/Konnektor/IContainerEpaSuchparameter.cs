/*
 * Describes the search criteria for EPA queries as a late-bound COM interface, added to the
 * patient and entry identifiers and XML conversion inherited from IEpaContainer. Most criteria are
 * lists, so one property can carry several accepted values. Time criteria come as nullable From/To
 * pairs. A few criteria, such as QueryName, ReturnType and UniqueId, are single strings.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Prilaria.TI.Ihe;

	/// <summary>
	/// Provides the interface for the epa search parameter container.
	/// </summary>
	[GuidAttribute("7E087CC6-8E96-4906-A3DA-6856153A349D")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerEpaSuchparameter : IEpaContainer
	{
		// DFDL: Interfaces
		List<string> AssociationTypes { get; set; }
		List<string> AuthorInstitution { get; set; }
		List<string> AuthorPerson { get; set; }
        /// <summary>
        /// This single string is a separate member from the Kommentare string inherited from
        /// IEpaContainer.
        /// </summary>
        string comment { get; set; }

        List<IHEXDSconfidentialityCode> ConfidentialityCode { get; set; }
		/// <summary>
		/// Each time range is a From/To pair of nullable DateTime values, so either bound can be
		/// left unset on its own.
		/// </summary>
		DateTime? CreationTimeFrom { get; set; }
		DateTime? CreationTimeTo { get; set; }
		/// <summary>
		/// Shares its element type with SubmissionSetStatus, whereas FolderStatus is a single
		/// string.
		/// </summary>
		List<IheDocumentEntryStatus> DocumentEntryStatus { get; set; }
		List<IHEXDSclassCode> Dokumentenklassen { get; set; }
		List<string> Dokumententitel { get; set; }
		List<IHEXDSeventCodeList> EventCodeList { get; set; }
		List<IheFolderCodeList> FolderCodeList { get; set; }
		DateTime? FolderLastUpdateTimeFrom { get; set; }
		DateTime? FolderLastUpdateTimeTo { get; set; }
		string FolderStatus { get; set; }
		List<IHEXDSformatCodeDE> FormatCode { get; set; }
		List<IHEXDShealthcareFacilityTypeCode> HealthcareFacilityTypeCode { get; set; }
		List<IHEXDSpracticeSettingCode> PracticeSettingCode { get; set; }
		string QueryName { get; set; }
		string ReturnType { get; set; }
		DateTime? ServiceStartTimeFrom { get; set; }
		DateTime? ServiceStartTimeTo { get; set; }
		DateTime? ServiceStopTimeFrom { get; set; }
		DateTime? ServiceStopTimeTo { get; set; }
		string SubmissionSetAuthorPerson { get; set; }
		List<string> SubmissionSetSourceId { get; set; }
		List<IheDocumentEntryStatus> SubmissionSetStatus { get; set; }
		List<IHEXDStypeCode> SubmissionSetTypeCode { get; set; }
		DateTime? SubmissionTimeFrom { get; set; }
		DateTime? SubmissionTimeTo { get; set; }
		List<IheDocumentEntryType> Type { get; set; }
		List<IHEXDStypeCode> TypeCode { get; set; }
		string UniqueId { get; set; }
	}
}
