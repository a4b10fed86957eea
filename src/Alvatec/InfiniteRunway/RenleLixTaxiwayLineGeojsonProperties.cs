namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix_taxiline" property of a taxiway line feature.
    /// </summary>
    public class RenleLixTaxiwayLineGeojsonProperties
    {
        public LineType PaintLineType { get; set; }
        public TaxiwayLightType LightsType { get; set; }
        public Usage Usage { get; set; }
        public GraphEdgeDirection Direction { get; set; }
        public Category Category { get; set; }
    }
}
