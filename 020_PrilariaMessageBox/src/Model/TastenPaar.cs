using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;

namespace Prilaria.MessageBox.Model
{
	public class TastenPaar
    {
        #region -- Konstruktor -- 

        private TastenPaar()
		{
			// These defaults are overwritten by the public constructor, which chains here first.
			this.Antwort = DialogAntwortTyp.None;
			this.TastenText = string.Empty;
		}

		public TastenPaar(DialogAntwortTyp antwort, string tastenText)
			: this()
		{
			this.Antwort = antwort;

            // A null caption falls back to the enum name, e.g. Abbrechen gives "Abbrechen". An
            // empty string is kept as is.
            if (tastenText != null)
			    this.TastenText = tastenText;
            else
			    this.TastenText = antwort.ToString();
		}

        #endregion -- Konstruktor -- 

        #region -- Properties -- 

        public DialogAntwortTyp Antwort { get; private set; }
        public string TastenText { get; private set; }

        #endregion
    }

}
