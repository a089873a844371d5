/*
 * Turns enum values into display text taken from their DescriptionAttribute. It offers an
 * extension method for direct calls and an EnumConverter subclass that returns the same text
 * whenever an enum is converted to string through it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public static class EnumExtension
    {
        /// <summary>
        /// Scans the values of e's enum type for one equal to e as an int, then reads the
        /// Description of the member with that name. Non-enum input, a value with no named member,
        /// or a member without the attribute all give an empty string. The foreach unboxes each
        /// value to int, so the enum must be int-based.
        /// </summary>
        public static string GetDescription<TEnum>(this TEnum e)
        where TEnum : IConvertible
        {
            if (e is Enum)
            {
                Type type = e.GetType();
                Array values = Enum.GetValues(type);

                foreach (int val in values)
                {
                    if (val == e.ToInt32(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        MemberInfo[] memInfo = type.GetMember(type.GetEnumName(val));
                        DescriptionAttribute descriptionAttribute = memInfo[0]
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
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // Get the Description attribute value for the enum value
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if(fi != null)
                    {
                        DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        // Falls back to the member name when the attribute is missing or its
                        // Description is empty.
                        return (attributes.Length > 0 && !String.IsNullOrEmpty(attributes[0].Description)) ? attributes[0].Description : value.ToString();
                    }
                }
               
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
