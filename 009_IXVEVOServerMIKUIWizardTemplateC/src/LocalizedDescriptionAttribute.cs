/*
 * Resolves an attribute's description text from localized resources each time it is read, instead
 * of fixing the text when the attribute is created. The constructor keeps a resource manager and a
 * key, and the Description getter looks the key up for the current UI culture. If no usable text
 * is found, the getter returns the key itself wrapped in double brackets.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Provides a LocalizedDescription Attribute.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Resource key for description.
        /// </summary>
        private readonly string _resourceKey;

        /// <summary>
        /// Resource manager to get description.
        /// </summary>
        private readonly ResourceManager _resource;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedDescriptionAttribute"/> class.
        /// </summary>
        /// <param name="resourceKey">Key for resource.</param>
        /// <param name="resourceType">Type of a resource.</param>
        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            // One resource manager is built per attribute instance and reused for every later read
            // of Description.
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Gets description.
        /// </summary>
        public override string Description
        {
            get
            {
                //// No translation for this culture.
                var description = _resource.GetString(_resourceKey);
                // A missing key gives null and an empty entry gives an empty string; both fall
                // back, so key "PinLabel" with no text shows "[[PinLabel]]".
                return string.IsNullOrEmpty(description)
                  ? string.Format("[[{0}]]", _resourceKey)
                  : description;
            }
        }
    }
}
