namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// Data type of an actual BIOS setting. Two naming schemes are in use by the callers:
    /// TEXT and INTEGER name the same types as String and Integer.
    /// </summary>
    public enum DatatypeEnumeration
    {
        String,
        IgnoreCaseString,
        Integer,
        IntegerWithListOfValues,
        PWD,
        ORDERED_LIST,
        ENUM,
        TEXT = String,
        INTEGER = Integer
    }

    /// <summary>
    /// How a BIOS setting may be accessed.
    /// </summary>
    public enum AccessEnumeration
    {
        None,
        ReadOnly,
        WriteOnly,
        ReadWrite
    }
}
