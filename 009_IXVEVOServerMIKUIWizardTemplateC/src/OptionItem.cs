/*
 * Immutable option entry that shares the IItem list with watched items; the constructor copies its
 * four arguments into get-only properties and nothing changes them afterwards.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Holder class for option items
    /// </summary>
    public sealed class OptionItem : IItem
    {
        /// <summary>
        /// Constructor for option item
        /// </summary>
        /// <param name="optionName">Option Name</param>
        /// <param name="description">Description</param>
        /// <param name="selected">Selected or not</param>
        /// <param name="groupName">Group name</param>
        public OptionItem(string optionName, string description, int selected, string groupName)
        {
            OptionName = optionName;
            // The description argument, not optionName, becomes Name, so code reading Name through
            // IItem gets the description text.
            Name = description;
            // Selected is kept as the raw integer with no range check.
            Selected = selected;
            GroupName = groupName;
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Option Name
        /// </summary>
        public string OptionName { get; }

        /// <summary>
        /// Selected
        /// </summary>
        public int Selected { get; }

        /// <summary>
        /// Group name
        /// </summary>
        public string GroupName { get; }
    }
}
