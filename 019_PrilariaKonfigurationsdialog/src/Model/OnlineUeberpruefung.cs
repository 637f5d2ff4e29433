/*
 * Member order fixes values 0 to 3, which KonnektorManager's numeric casts depend on.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    public enum OnlineUeberpruefung
    {
        Immer,
        Quartal,
        Niemals,
        Nutzer
    }
}
