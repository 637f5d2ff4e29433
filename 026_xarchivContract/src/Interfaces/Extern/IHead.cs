/*
 * Declares a UI head that Initialize gives an IXArchivePvsSchnittstelle, a window-position saver
 * and a settings provider; it shows thumbnails, context menus and settings over window handles and
 * raises WindowActivated.
 */
using System;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.common.WPF.Interfaces;

namespace x.archiv.Contract.Interfaces.Extern
{
    public interface IHead
    {
        event Action WindowActivated;
        void Initialize(IXArchivePvsSchnittstelle schnittstelle, IWindowPositionSaver windowPositionSaver, ILocalSettingsProvider localSettingsProvider);
        Task ShowThumbnails(IntPtr parentHandle, XarchivContext ctx, string patientId);
        void ShowContextMenu(XarchivContext ctx, string patientId, IntPtr ownerHandle, int xPosition, int yPosition);
        void CloseAllWindows();
        Task ShowSettings(IntPtr parentHandle);
    }
}
