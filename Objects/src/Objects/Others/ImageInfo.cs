/*
 * Bundles an image caption, file path, width and height with an analysis state, a nullable step,
 * and seismic criteria.
 */
using Objects.Analyses;
using Objects.ModelProperty;

namespace Objects.Others
{
    public class ImageInfo
    {
        public string Caption { get; set; }
        public string filePath;

        public double width;
        public double heigth;
        public AnalysisState analysisState;
        public int? step;
        public Objects.ModelProperty.SeismicCriteria seismicCriteria;
    }
}
