/*
 * Decides which context-menu entries are visible for a document. The bound Dokument is the value,
 * and the entry name (Open, Replace, Link, UnLink, Delete, Upload, DownloadFolder or Edit) is the
 * parameter. When an older version is selected, that version's data decides. Each case collapses
 * its entry for particular DokBed types, a non-blank MioID or a false container Status. Unknown
 * names and unexpected input show the entry.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Prilaria.Dokumentverwaltung.DataClasses;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

public class RightClickMenuButtonVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Dokument dokument)
        {
            if (parameter is string p)
            {
                Dokument doc;
                // The selected old version replaces the document for every check below, so e.g. an
                // old version of type Xarchiv hides Replace even when the current version is of
                // type Dokument.
                if (dokument.SelectedAlteVersion != null)
                {
                    doc = dokument.SelectedAlteVersion;
                }
                else
                {
                    doc = dokument;
                }

                // An Xarchiv document hides every named action except Open.
                switch (p)
                {
                    case "Open":
                        // Open is the one entry that does not check the Xarchiv type; only
                        // Videobild hides it.
                        if (doc.DokBed == EintragTyp.Videobild)
                        {
                            return Visibility.Collapsed;
                        }

                        return Visibility.Visible;

                    // Replace is shown only when DokBed is Dokument; every other type collapses
                    // it.
                    case "Replace":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        if (doc.DokBed == EintragTyp.Dokument)
                        {
                            return Visibility.Visible;
                        }

                        return Visibility.Collapsed;

                    case "Link":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        // A document with a non-blank MioID cannot be linked, and neither can one
                        // whose container Status is false.
                        if (!string.IsNullOrWhiteSpace(doc.MioID))
                        {
                            return Visibility.Collapsed;
                        }

                        if (!doc.ContainerEpaDokument.Status)
                        {
                            return Visibility.Collapsed;
                        }

                        return Visibility.Visible;

                    case "UnLink":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        // UnLink is also hidden for LabDok, although Link allows that type.
                        if (!string.IsNullOrWhiteSpace(doc.MioID) ||
                            doc.DokBed == EintragTyp.LabDok)
                        {
                            return Visibility.Collapsed;
                        }

                        // UnLink needs at least two reference ids; e.g. a list with one id
                        // collapses the entry.
                        if (doc.ContainerEpaDokument.ReferenceIdList.Count < 2)
                        {
                            return Visibility.Collapsed;
                        }

                        return Visibility.Visible;

                    case "Delete":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        if (!doc.ContainerEpaDokument.Status)
                        {
                            return Visibility.Collapsed;
                        }

                        if (!string.IsNullOrWhiteSpace(doc.MioID))
                        {
                            return Visibility.Collapsed;
                        }

                        return Visibility.Visible;

                    // Upload hides Videobild, as Open does, and also needs the container Status to
                    // be true.
                    case "Upload":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        if (doc.DokBed == EintragTyp.Videobild)
                        {
                            return Visibility.Collapsed;
                        }

                        if (!doc.ContainerEpaDokument.Status)
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;

                    // DownloadFolder does not look at the container status; only Xarchiv and a
                    // non-blank MioID hide it.
                    case "DownloadFolder":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;
                        }

                        if (!string.IsNullOrWhiteSpace(doc.MioID))
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;

                    case "Edit":

                        if (doc.DokBed == EintragTyp.Xarchiv)
                        {
                            return Visibility.Collapsed;

                        }

                        return Visibility.Visible;

                    default:
                        return Visibility.Visible;
                }
            }
        }

        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
