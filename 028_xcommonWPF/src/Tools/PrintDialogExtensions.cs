/*
 * Shows a WPF PrintDialog with an explicit owner window handle by driving the framework's internal
 * Win32 print dialog through reflection and calling PrintDlgEx directly. ShowDialog copies the
 * ticket, the queue and the clamped page settings into an internal Win32PrintDialog instance.
 * ShowWin32PrintDialog then marshals that instance into the native structure and shows it. When
 * the user picks Print or Apply, the results are copied back into the PrintDialog's private
 * fields. Every member is found by its name string, and a lookup that finds nothing throws a
 * NullReferenceException at the call that follows it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using x.common.WPF.Dialogs;

namespace x.common.WPF.Tools
{
    // https://connect.microsoft.com/VisualStudio/feedback/details/664668/printdialog-showdialog-should-have-a-parent-argument
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Any official documentation for this hack would only increase the urge to rewrite it.")]
    public static class PrintDialogExtensions
    {
        private const uint PD_ALLPAGES = 0x00000000;
        private const uint PD_SELECTION = 0x00000001;
        private const uint PD_PAGENUMS = 0x00000002;
        private const uint PD_NOSELECTION = 0x00000004;
        private const uint PD_NOPAGENUMS = 0x00000008;
        private const uint PD_USEDEVMODECOPIESANDCOLLATE = 0x00040000;
        private const uint PD_DISABLEPRINTTOFILE = 0x00080000;
        private const uint PD_HIDEPRINTTOFILE = 0x00100000;
        private const uint PD_CURRENTPAGE = 0x00400000;
        private const uint PD_NOCURRENTPAGE = 0x00800000;
        /// <summary>
        /// Result codes as returned by SyncFromStruct: cancel, print and apply.
        /// </summary>
        private const uint PD_RESULT_CANCEL = 0x00000000;
        private const uint PD_RESULT_PRINT = 0x00000001;
        private const uint PD_RESULT_APPLY = 0x00000002;

        [DllImport("comdlg32.dll", EntryPoint = "PrintDlgEx", CharSet = CharSet.Auto)]
        private static extern Int32 PrintDlgEx(IntPtr pdex);

        public static bool ShowDialog(this PrintDialog dialog, IntPtr owner)
        {
            // Cleared first, so a cancelled or failed dialog leaves the PrintDialog marked as not
            // invoked.
            SetField(dialog, "_dialogInvoked", false);

            var win32Type = typeof(PrintDialog).Assembly.GetType("MS.Internal.Printing.Win32PrintDialog");
            var win32Dialog = win32Type.GetConstructor(new Type[0]).Invoke(new object[0]);
            SetProperty(win32Dialog, "PrintTicket", GetField(dialog, "_printTicket"));
            SetProperty(win32Dialog, "PrintQueue", GetField(dialog, "_printQueue"));
            // The page bounds are normalized even when they are swapped or zero: MinPage 5 with
            // MaxPage 3 gives minPage 3 and maxPage 5, and 0 with 0 gives 1 and 1.
            var minPage = Math.Max(1u, Math.Min(dialog.MinPage, dialog.MaxPage));
            SetProperty(win32Dialog, "MinPage", minPage);
            var maxPage = Math.Max(minPage, Math.Max(dialog.MinPage, dialog.MaxPage));
            SetProperty(win32Dialog, "MaxPage", maxPage);
            SetProperty(win32Dialog, "PageRangeEnabled", dialog.UserPageRangeEnabled);
            // Both ends of the range are clamped into the bounds above: with bounds 1 to 10, a
            // range of 0 to 20 becomes 1 to 10.
            SetProperty(win32Dialog, "PageRange", new PageRange(Math.Min((int)maxPage, Math.Max((int)minPage, dialog.PageRange.PageFrom)), Math.Max((int)minPage, Math.Min((int)maxPage, dialog.PageRange.PageTo))));
            SetProperty(win32Dialog, "PageRangeSelection", dialog.PageRangeSelection);

            var result = ShowWin32PrintDialog(win32Dialog, owner);

            // Apply stores the chosen settings as well but returns false; only Print makes the
            // method return true.
            if (result == PD_RESULT_APPLY || result == PD_RESULT_PRINT)
            {
                SetField(dialog, "_printTicket", GetProperty(win32Dialog, "PrintTicket"));
                SetField(dialog, "_printQueue", GetProperty(win32Dialog, "PrintQueue"));
                SetField(dialog, "_pageRange", GetProperty(win32Dialog, "PageRange"));
                SetField(dialog, "_pageRangeSelection", GetProperty(win32Dialog, "PageRangeSelection"));
                SetField(dialog, "_dialogInvoked", true);
            }
            return result == PD_RESULT_PRINT;
        }

        private static void SetField(object dialog, string fieldName, object value)
        {
            var field = dialog.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(dialog, value);
        }

        private static object GetField(object dialog, string fieldName)
        {
            var field = dialog.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return field.GetValue(dialog);
        }

        private static void SetProperty(object dialog, string fieldName, object value)
        {
            var field = dialog.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(dialog, value, new object[0]);
        }

        private static object GetProperty(object dialog, string fieldName)
        {
            var field = dialog.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return field.GetValue(dialog, new object[0]);
        }

        private static object CallMethod(object dialog, string methodName)
        {
            var method = dialog.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return method.Invoke(dialog, new object[0]);
        }

        private static uint ShowWin32PrintDialog(object dlg, IntPtr owner)
        {
            uint result = PD_RESULT_CANCEL;
            try
            {
                // ProbeForPrintingSupport is called first when the queue or the ticket is missing;
                // a PrintingNotSupportedException raised from it is handled in the catch below.
                if (GetField(dlg, "_printQueue") == null || GetField(dlg, "_printTicket") == null)
                {
                    CallMethod(dlg, "ProbeForPrintingSupport");
                }

                var dlgExType = dlg.GetType().GetNestedType("PrintDlgExMarshaler", BindingFlags.Public | BindingFlags.NonPublic);
                var constructors = dlgExType.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                // Takes the first constructor found and invokes it with the owner handle and the
                // internal dialog.
                var constructor = constructors.First();

                object win32Dlg = constructor.Invoke(new object[] { owner, dlg });
                // The marshaler is disposed on leaving this block, even when PrintDlgEx or a sync
                // call throws.
                using (var marshaledDlg = (IDisposable)win32Dlg)
                {
                    CallMethod(marshaledDlg, "SyncToStruct");

                    // Display the dialog.  This call will block until the user chooses an option.
                    Int32 r = PrintDlgEx((IntPtr)GetProperty(marshaledDlg, "UnmanagedPrintDlgEx"));

                    // Any other HRESULT leaves the result at cancel.
                    if (r == 0) // known as S_OK in C++
                    {
                        result = (uint)CallMethod(marshaledDlg, "SyncFromStruct");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reflection invocations wrap the thrown exception in a TargetInvocationException,
                // so the inner exception is inspected, and its type is matched by full name.
                var actual = (ex is TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
                if (string.Equals(actual.GetType().FullName, "System.Printing.PrintingNotSupportedException", StringComparison.Ordinal))
                {
                    // Shows an error message box owned by the same window and reports cancel to
                    // the caller.
                    MessageDialog.CreateError("Drucken nicht unterstützt", "Auf diesem System ist Drucken leider nicht möglich.", "Drucken").Show(owner);
                    return 0;
                }
                else
                {
                    // Any other exception is rethrown as caught, still wrapped if it came through
                    // reflection.
                    throw;
                }
            }
            return result;
        }
    }
}
