/*
 * Pairs a connector card with the terminal it sits in and raises change notifications on both.
 * LadeKarten builds these pairs; Terminal is null when no terminal id matches.
 */
using Prilaria.Common;
using Prilaria.TiAdapter;

namespace Prilaria.Eau
{
    public class KarteMitTerminal : BindableBase
    {
        private Karte _karte;
        public Karte Karte
        {
            get => _karte;
            set => SetProperty(ref _karte, value);
        }

        private KartenTerminal _terminal;
        public KartenTerminal Terminal
        {
            get => _terminal;
            set => SetProperty(ref _terminal, value);
        }
    }
}
