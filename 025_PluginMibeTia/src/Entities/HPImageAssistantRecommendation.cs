/*
 * Adds one recommendation's details to the Device members: component, ids, value, severity,
 * compliance flags and links. Each is a public string field, including the compliance flags.
 */
using IXVEVO.Manageability.ConfigurationManager.Entities;

namespace Plugin.MibeTia.Entities
{
    public class HPImageAssistantRecommendation : Device
    {
        public string Comments;

        public string ComponentName;

        public string RecommendationId;

        public string RecommendationValue;

        public string Severity;

        public string SoftPaqId;

        public string DpbCompliant;

        public string MetadataUrl;

        public string ReleaseNotesUrl;

        public string SsmCompliant;

        public string Url;
    }
}
