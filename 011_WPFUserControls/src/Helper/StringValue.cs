/*
 * Attaches a display string to an enum value, e.g. [StringValue("Driver - Audio")] AUDIO.
 */
using System;

namespace WPFUserControls.Helper
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
