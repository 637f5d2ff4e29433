/*
 * Holds a directory prefix and the file names of recorded request and response messages for
 * registry query, document retrieval and document removal calls.
 */
namespace Prilaria.TI.Konnektor
{
    public static class Debugs
    {
        
        /// <summary>
        /// Ends with a backslash, so appending one of the file names below directly gives a full
        /// Windows path without adding a separator.
        /// </summary>
        public const string PathPrefix = @"C:\Users\demo\Desktop\Arbeit\examples-TelematikInterfaces\conn\PHRService\Document_Lifecycle\";

        // RegistryStoredQuery
        public const string RegistryStoredQuery1 = @"2020-10-19T17 12 49.483231 Incoming Request DocumentRegistry_RegistryStoredQuery.xml";
        internal static string RegistryStoredQueryResponse1 = @"2020-10-19T17 12 50.296649 Outgoing Response DocumentRegistry_RegistryStoredQuery.xml";
        internal static string RegistryStoredQueryResponse2 = @"2020-10-19T17 12 55.803805 Outgoing Response DocumentRegistry_RegistryStoredQuery.xml";
 
        // RetrieveDocumentSet
        internal static string RetrieveDocumentResponse = @"2020-10-19T17 12 58.771323 Outgoing Response DocumentRepository_RetrieveDocumentSet.txt";

        // RemoveDocuments
        internal static string RemoveDocuments = @"2020-10-19T17 13 04.057829 Incoming Request DocumentRepository_RemoveDocuments.xml";
        internal static string RemoveDocumentsResponse = @"2020-10-19T17 13 07.538002 Outgoing Response DocumentRepository_RemoveDocuments.xml";
    }
}
