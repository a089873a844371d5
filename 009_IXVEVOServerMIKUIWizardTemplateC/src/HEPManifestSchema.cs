/*
 * XmlSerializer model used to read the watched-item tree of the HEP manifest. Groups can nest
 * inside groups and hold watched items. Each watched item keeps its exe and optionGroup children
 * in one ordered array.
 */
using System.Xml.Serialization;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Serializer model of HEPManifest.xml (HEPManifest.xsd) as far as it is read: the watched-item groups and
    /// the executables of their items.
    /// </summary>
    [XmlRoot("HEP_Manifest")]
    public class root_t
    {
        [XmlArray("watchedItems")]
        [XmlArrayItem("group")]
        public root_watcheditems_group_t[] watchedItems;
    }

    public class root_watcheditems_group_t
    {
        [XmlElement("group")]
        public root_watcheditems_group_t[] group;

        [XmlElement("watchedItem")]
        public root_watcheditem_t[] watchedItem;

        [XmlAttribute]
        public string name;
    }

    public class root_watcheditem_t
    {
        /// <summary>
        /// XmlChoiceIdentifier pairs each entry of Items with the value at the same index in
        /// ItemsElementName, which records whether the entry came from an exe or an optionGroup
        /// element. The two arrays must stay the same length.
        /// </summary>
        [XmlElement("exe", typeof(root_watcheditem_t_exe_t))]
        [XmlElement("optionGroup", typeof(root_watcheditem_t_optionGroup_t))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items = new object[0];

        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName = new ItemsChoiceType[0];

        [XmlAttribute]
        public string description;
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        exe,
        optionGroup
    }

    public class root_watcheditem_t_exe_t
    {
        [XmlAttribute]
        public string name;
    }

    /// <summary>
    /// This class has no members, so an optionGroup's content is not kept, only its place among the
    /// items.
    /// </summary>
    public class root_watcheditem_t_optionGroup_t
    {
    }
}
