/*
 * Turns enum values into display text taken from their Description attributes. GetDescription and
 * EnumDescriptionTypeConverter both find the attribute by reflection on the enum member. Because
 * LocalizedDescriptionAttribute derives from DescriptionAttribute, either path finds it and reads
 * its text from resources at the moment of the call.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    public static class EnumExtension
    {
        public static string GetDescription<TEnum>(this TEnum e) where TEnum : IConvertible
        {
            if (e is Enum)
            {
                var type = e.GetType();
                // Values are matched as ints against the converted argument, so the first member
                // with the same numeric value supplies the name; with no match, or no attribute on
                // the match, the loop ends and the empty string is returned.
                foreach (int val in Enum.GetValues(type))
                {
                    if (val == e.ToInt32(CultureInfo.InvariantCulture))
                    {
                        var memInfo = type.GetMember(type.GetEnumName(val));
                        var descriptionAttribute = memInfo[0]
                            .GetCustomAttributes(typeof(DescriptionAttribute), false)
                            .FirstOrDefault() as DescriptionAttribute;

                        if (descriptionAttribute != null)
                        {
                            return descriptionAttribute.Description;
                        }
                    }
                }
            }

            return string.Empty;
        }
    }

    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // GetField finds a field only when ToString yields a single member name; a
                    // combined or undefined value gives null and so the empty string below.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        // A description that is present but empty falls back to the member name.
                        return ((attributes.Length > 0) && (!string.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }

                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            // The resource base name comes from resourceType, so that type must sit beside the
            // resource file holding the keys.
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                // The lookup runs on every read with the current UI culture, so a culture change
                // shows at the next read; a key missing from the resources, such as Title, gives
                // the text [[Title]].
                string displayName = _resource.GetString(_resourceKey);

                return string.IsNullOrEmpty(displayName)
                    ? string.Format("[[{0}]]", _resourceKey)
                    : displayName;
            }
        }
    }
}
