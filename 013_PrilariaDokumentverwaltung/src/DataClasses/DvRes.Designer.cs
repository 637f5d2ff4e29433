namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// Strongly typed access to the texts in DvRes.resx.
    /// </summary>
    public class DvRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Prilaria.Dokumentverwaltung.DataClasses.DvRes", typeof(DvRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string Error_Betreuer => ResourceManager.GetString("Error_Betreuer", Culture);

        public static string Error_Retry => ResourceManager.GetString("Error_Retry", Culture);
    }
}
