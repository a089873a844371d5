namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// A token of a set expression that ComplexOperation evaluates: an operand, an operator or a brace.
    /// </summary>
    internal interface IToken
    {
    }
}
