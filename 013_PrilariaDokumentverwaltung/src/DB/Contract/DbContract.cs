/*
 * Declares the data-access contracts of the document management. Each service works on one area
 * through an IDbConnection the caller passes in, and many write operations come as a pair, a plain
 * method and an Nst one with mostly matching parameters. IDokumentDataService differs: none of its
 * methods takes a connection, and four of them return OleDb connections. Only signatures are
 * declared, so return types, defaults and overloads are the whole contract shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Epa.DbModels;
using Prilaria.TI.Ihe;

namespace Prilaria.Dokumentverwaltung.DB.Contract
{
    public interface IAfService
    {
        List<ElAf> ReadAllInstitution(IDbConnection connection);
    }

    public interface IBeService
    {
        /// <summary>
        /// LinkBeDocumentNst takes the same Dokument and connection as LinkBeDocument.
        /// </summary>
        void LinkBeDocument(Dokument beDok, IDbConnection connection);
        void LinkBeDocumentNst(Dokument beDok, IDbConnection connection);
        List<Dokument> GibBefunde(IDbConnection connection);
    }

    public interface IDokAutService
    {
        void InsertDokAut(IheAutor autor, IDbConnection conn);
        void InsertNstDokAut(IheAutor autor, IDbConnection conn);
        /// <summary>
        /// Returns nothing, so its findings can reach the caller only through the passed Dokument
        /// or other state; by default nurFuerDokument is true and nurDuplikate false.
        /// </summary>
        void GibAutoren(IDbConnection conn, Dokument dokument, bool nurFuerDokument = true, bool nurDuplikate = false);
    }

    public interface IDokAzdService
    {
        /// <summary>
        /// Author and document are identified by string ids, the role by its IHE value.
        /// </summary>
        void InsertDokAzd(string autorId, IHEXDSauthorRole rolle, string dokId, IDbConnection conn);
        void InsertNstDokAzd(string autorId, IHEXDSauthorRole rolle, string dokId, IDbConnection conn);
    }

    public interface IDokColService
    {
        /// <summary>
        /// Insert, Update and Delete each have an Nst counterpart with identical parameters; a
        /// Collection carries its Id from construction.
        /// </summary>
        List<Collection> GetCollections(IDbConnection connection);
        void InsertCollection(IDbConnection connection, Collection collection);
        void UpdateCollection(IDbConnection connection, Collection collection);
        void DeleteCollection(IDbConnection connection, Collection collection);
        void InsertCollectionNst(IDbConnection connection, Collection collection);
        void UpdateCollectionNst(IDbConnection connection, Collection collection);
        void DeleteCollectionNst(IDbConnection connection, Collection collection);
    }

    public interface IDokCzdService
    {
        /// <summary>
        /// Returns strings, not Dokument objects, for the given collection.
        /// </summary>
        List<string> GetCollectionContent(IDbConnection connection, Collection collection);
        void InsertDokToCollection(IDbConnection connection, Collection collection, Dokument dok);
        void DeleteDokFromCollection(IDbConnection connection, Collection collection, Dokument dok);
        void InsertDokToCollectionNst(IDbConnection connection, Collection collection, Dokument dok);
        void DeleteDokFromCollectionNst(IDbConnection connection, Collection collection, Dokument dok);
    }

    public interface IDokDokService
    {
        /// <summary>
        /// Both insert variants take the muster string next to the document.
        /// </summary>
        void InsertDokDok(Dokument dokument, IDbConnection conn, string muster);
        void InsertNstDokDok(Dokument dokument, IDbConnection conn, string muster);
        void AktualisiereSpeicherort(Dokument dokument, IDbConnection conn);
        /// <summary>
        /// Unlike AktualisiereSpeicherort, the Nst variant needs the previous location, so a caller
        /// must keep it before changing the Dokument.
        /// </summary>
        void AktualisiereNstSpeicherort(Dokument dokument, IDbConnection conn, string alterOrt);
        void AktualisiereDateiPfad(IDbConnection conn, Dokument dokument);
        /// <summary>
        /// Likewise takes the previous path; connection and Dokument come in reverse order compared
        /// with the Speicherort methods.
        /// </summary>
        void AktualisiereDateiPfadNst(IDbConnection conn, Dokument dokument, string alterPfad);
        void VeralteDokument(string dokumentGuid, IDbConnection dataConnection);
        void VeralteDokumentNst(string dokumentGuid, IDbConnection connection);
        /// <summary>
        /// Returns an int and accepts a callback for the Dokument; SetNstDeleted also returns an
        /// int but takes no callback.
        /// </summary>
        int SetDeleted(Dokument dokument, IDbConnection dataConnection, Action<Dokument> updateDokument);
        int SetNstDeleted(Dokument dokument, IDbConnection dataConnection);
        /// <summary>
        /// Fills the list the caller passes instead of returning a new one.
        /// </summary>
        void GibAlleDokumente(IDbConnection connection, List<Dokument> dokumente);
        string GibOrt(IDbConnection connection, string dokumentGuid);
        string GibPfad(IDbConnection connection, string dokumentGuid);
        Dictionary<string, Dokument> GibAlleMuster(IDbConnection connection, List<Dokument> dokumente);
        /// <summary>
        /// Two overloads: from seit on, or between seit and bis.
        /// </summary>
        List<ElDokument> GibDokElDokumente(DateTime seit, IDbConnection connection);
        List<ElDokument> GibDokElDokumente(DateTime seit, DateTime bis, IDbConnection connection);
    }

    public interface IDokErService
    {
        void InsertDokEr(IHEXDSeventCodeList ereignis, string dokUuid, IDbConnection conn);
        void InsertNstDokEr(IHEXDSeventCodeList ereignis, string dokUuid, IDbConnection conn);
        void GibEreignisse(IDbConnection fileConn, Dokument dokument);
    }

    public interface IDokKomService
    {
        void InsertDokKom(Kontakt kontakt, string uuid, IDbConnection conn);
        void InsertNstDokKom(Kontakt kontakt, string uuid, IDbConnection conn);
    }

    public interface IDokVerService
    {
        void InsertDokVer(IHEXDSconfidentialityCode confCode, string uuid, IDbConnection conn);
        void InsertNstDokVer(IHEXDSconfidentialityCode confCode, string uuid, IDbConnection conn);
        void GibVertraulichkeiten(IDbConnection fileConn, Dokument dokument);
    }

    public interface IDokSpeService
    {
        void InsertSpezi(IHEXDSauthorSpeciality spezi, string autorGuid, IDbConnection conn);
        void InsertNstSpezi(IHEXDSauthorSpeciality spezi, string autorGuid, IDbConnection conn);
    }

    public interface IDokRefService
    {
        /// <summary>
        /// Both SaveLinks overloads return pairs of strings, the same shape SaveLinksNst accepts,
        /// so one result can be passed on to SaveLinksNst.
        /// </summary>
        List<Tuple<string, string>> SaveLinks(List<string> doks, IDbConnection conn);
        List<Tuple<string, string>> SaveLinks(List<Dokument> doks, IDbConnection conn);
        void SaveLinksNst(List<Tuple<string, string>> links, IDbConnection conn);
        void SaveLinksNst(List<Dokument> doks, IDbConnection conn);
        List<Tuple<string, string>> GetLinks(IDbConnection conn);
        void DeleteLinks(Dokument dok, IDbConnection conn);
        void DeleteLinksNst(Dokument dok, IDbConnection conn);
    }

    /// <summary>
    /// None of these methods takes a connection, unlike the services in this file.
    /// </summary>
    public interface IDokumentDataService
    {
        /// <summary>
        /// params lets callers pass one document, several, or an array.
        /// </summary>
        void SchreibeDokumente(string muster, params Dokument[] dokumente);
        void VeralteDokumente(List<string> documentEntryUniqueIds);
        void UpdateDokument(Dokument dokument);
        void SaveLinks(List<string> doks);
        void SaveLinks(List<Dokument> doks);
        List<Tuple<string, string>> GetLinks();
        void DeleteLinks(Dokument dok);
        void AktualisiereSpeicherortUndDateiPfad(Dokument dokument);
        void AktualisiereSpeicherort(Dokument dokument);
        int SetDeleted(Dokument dokument);
        void InsertCollection(Collection collection);
        void UpdateCollection(Collection collection);
        void DeleteCollection(Collection collection);
        void InsertDokToCollection(Collection collection, Dokument dok);
        void DeleteDokFromCollection(Collection collection, Dokument dok);
        /// <summary>
        /// SaveGridDimensions takes a list; the reading side, GetGridDimensions, selects by any
        /// number of names.
        /// </summary>
        void SaveGridDimensions(List<GridSize> sizes);
        List<Dokument> GetXarchivDokumente();
        bool IsXArchiv();
        bool IsEpaAllowed();
        bool IsTiActive();
        List<GridSize> GetGridDimensions(params string[] names);
        List<Dokument> GibAlleDokumente();
        ObservableCollection<IheAutor> GibAlleAutoren();
        /// <summary>
        /// GibAlleMuster and both GibDokElDokumente overloads mirror IDokDokService without the
        /// connection; GibAlleMuster also drops the list argument.
        /// </summary>
        Dictionary<string, Dokument> GibAlleMuster();
        List<ElDokument> GibDokElDokumente(DateTime seit);
        List<ElDokument> GibDokElDokumente(DateTime seit, DateTime bis);
        List<Dokument> GibTeDokumente();
        /// <summary>
        /// This overload by dates returns ElDokument rather than Dokument.
        /// </summary>
        List<ElDokument> GibTeDokumente(DateTime von, DateTime bis);
        List<Dokument> GibBeDokumente();
        List<Dokument> GibEabDokumente();
        List<ElDokument> GibAlleDokumenteFuerEL(DateTime seit);
        List<ElIbs> GibAerzteMandant();
        List<ElAf> GibAlleElAf();
        ProfilPermanentFilter GetProfilPermanentFilter();
        List<Collection> GetCollections();
        void FillDocumentsInCollections(IEnumerable<Collection> collections, IEnumerable<Dokument> alleDokumente);
        /// <summary>
        /// The three Dbf connections are obtained for a Kontext; GetXarchivConnection takes no
        /// argument.
        /// </summary>
        OleDbConnection GetDbfNstConnection(Kontext kontext);
        OleDbConnection GetDbfDataConnection(Kontext kontext);
        OleDbConnection GetDbfSysConnection(Kontext kontext);
        OleDbConnection GetXarchivConnection();
    }

    public interface IEabService
    {
        List<Dokument> GibEabs(IDbConnection connection);
    }

    public interface IElIproService
    {
        /// <summary>
        /// Takes the Kontext besides the connection and returns ElIbs entries.
        /// </summary>
        List<ElIbs> besorgeAerzteMandant(Kontext epaKontext, IDbConnection connection);
    }

    public interface IElIwService
    {
        /// <summary>
        /// The flags of IElIwService, IElisService and IFktService are each read through the sys
        /// connection passed in.
        /// </summary>
        bool IsStationInTi(IDbConnection sysConnection);
    }

    public interface IElisService
    {
        bool IsEpaAllowed(IDbConnection sysConnection);
        bool IsTi(IDbConnection sysConnection);
    }

    public interface IFktService
    {
        bool IsXArchiv(IDbConnection sysConnection);
    }

    public interface IGridDataService
    {
        /// <summary>
        /// Saving and reading both take the local connection, named elWinLocConnection.
        /// </summary>
        void SaveGridDimension(List<GridSize> sizes, IDbConnection elWinLocConnection);
        List<GridSize> GetGridDimensions(IDbConnection elWinLocConnection, params string[] names);
    }

    public interface IPkbService
    {
        /// <summary>
        /// Both return a pair of strings, read over the data connection.
        /// </summary>
        Tuple<string, string> GibBehandlungszeitraum(IDbConnection dataConnection);
        Tuple<string, string> GibBehandlungszeitraumBefunde(IDbConnection dataConnection);
    }

    public interface IProfilService
    {
        ProfilPermanentFilter GetPermanentFilter(IDbConnection connection);
    }

    public interface IQryHelper
    {
        /// <summary>
        /// Both take a table name and a dictionary keyed by string; the update adds a where text
        /// with its parameters as params, and both return an int.
        /// </summary>
        int ExecuteInsertQry(string table, IDbConnection connection, System.Collections.Generic.Dictionary<string, object> dictionary);
        int ExecuteUpdateQry(string table, IDbConnection connection, System.Collections.Generic.Dictionary<string, object> dictionary, string where, params object[] whereParams);
    }

    public interface ITeService
    {
        void LinkTeDocument(Dokument teDok, IDbConnection dataConnection);
        void LinkNstTeDocument(Dokument teDok, IDbConnection connection);
        /// <summary>
        /// Both overloads carry the throwExc flag, and these date forms return ElDokument while
        /// GibTeDokumente returns Dokument.
        /// </summary>
        List<ElDokument> GibTeElDokumente(DateTime seit, IDbConnection connection, bool throwExc);
        List<ElDokument> GibTeElDokumente(DateTime seit, DateTime bis, IDbConnection connection, bool throwExc);
        List<Dokument> GibTeDokumente(IDbConnection dataConnection);
    }

    public interface IXarchivService
    {
        /// <summary>
        /// Selects by elNr, a string, over the given connection.
        /// </summary>
        List<Dokument> GetXarchivDoks(IDbConnection connection, string elNr);
    }
}
