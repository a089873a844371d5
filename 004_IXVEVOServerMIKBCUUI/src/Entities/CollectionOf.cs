namespace IXVEVO.Server.MIK.BCU.UI.Entities
{
    /// <summary>
    /// The settings the BIOS configuration view edits, together with the categories of the alias file.
    /// </summary>
    public class CollectionOf<T> : IXVEVO.Manageability.BiosAlias.CollectionOf<T>
    {
    }
}
