namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>Stored share of a named grid area (table grids in ElWinLoc).</summary>
    public class GridSize
    {
        public string Name { get; set; }
        public double WidthPercent { get; set; }
        public double HeightPercent { get; set; }
    }
}
