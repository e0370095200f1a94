/*
 * Describes one feature by type, enum value and name, laid out for XML serialisation.
 */
using System.Xml.Serialization;

namespace Common.Model
{
    public class Feature
    {
        [XmlElement("FeatureType")]
        public FeatureType FeatureType { get; set; }

        /// <summary>
        /// Written and read as the element "Feature", not "FeatureAsEnum".
        /// </summary>
        [XmlElement("Feature")]
        public FeatureAsEnum FeatureAsEnum { get; set; }

        [XmlElement("FeatureName")]
        public string FeatureName { get; set; }

        public Feature(FeatureType featureType, string featureName, FeatureAsEnum featureAsEnum)
        {
            FeatureType = featureType;
            FeatureName = featureName;
            FeatureAsEnum = featureAsEnum;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public Feature()
        {
        }
    }
}
