/*
 * Carries one BIOS setting's desired state: whether it is enforced, its access mode, its value,
 * the matching setting definitions and whether BIOS authentication applies. The constructors and
 * FillBCUData set these fields, ToString renders the value for logs, and Equals compares the
 * desired state.
 */
using IXVEVO.Manageability.BiosAlias;
using System.Collections.Generic;
using static IXVEVO.Server.MIK.Common.EnumPolicy;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class BCUData
    {
        public bool propertyEnforcement;
        public PropertyAccessMode propertyAccessMode;
        public dynamic propertyValue;
        public List<SettingDefinition> propertyBIOSName;
        public bool BiosAuthentication;

        /// <summary>
        /// Defaults are enforced, read-write, no value, no definitions and no authentication.
        /// </summary>
        public BCUData()
        {
            propertyEnforcement = true;
            propertyAccessMode = PropertyAccessMode.RD_WR;
            propertyValue = null;
            propertyBIOSName = null;
            BiosAuthentication = false;
        }

        public override string ToString()
        {
            if (propertyValue != null)
            {
                return "Property Value: " + propertyValue.ToString();
            }
            else
            {
                return "BCU Property Value is null.";
            }
        }

        /// <summary>
        /// Leaves propertyBIOSName null.
        /// </summary>
        public BCUData(bool propertyEnforcement, PropertyAccessMode propertyAccessMode, bool biosAuthentication, dynamic propertyValue)
        {
            this.propertyEnforcement = propertyEnforcement;
            this.propertyAccessMode = propertyAccessMode;
            this.propertyValue = propertyValue;
            this.BiosAuthentication = biosAuthentication;
        }

        /// <summary>
        /// Changes only the first three fields; propertyBIOSName and BiosAuthentication keep their
        /// current values.
        /// </summary>
        public void FillBCUData(bool propertyEnforcement, PropertyAccessMode propertyAccessMode, dynamic propertyValue)
        {
            this.propertyEnforcement = propertyEnforcement;
            this.propertyAccessMode = propertyAccessMode;
            this.propertyValue = propertyValue;
        }

        /// <summary>
        /// Compares enforcement, access mode and value only, ignoring propertyBIOSName and
        /// BiosAuthentication. Because the value is dynamic, == is bound at run time from the
        /// actual types: two boxed ints of 5 are equal, but two distinct objects with no ==
        /// overload are not. The method dereferences other, so a null argument throws.
        /// </summary>
        public bool Equals(BCUData other)
        {
            if (propertyEnforcement == other.propertyEnforcement
                && propertyAccessMode == other.propertyAccessMode
                && propertyValue == other.propertyValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
