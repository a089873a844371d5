/*
 * The credential combinations of one sign-in policy, in the order they were added. Each
 * combination is a pair of UI factor names (UIFactorName), the second being NoCredential when the
 * combination has one factor. Two boxes are equal when they hold the same pairs in the same order.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI
{
    public class CredentialPair
    {
        public String First;
        public String Second;

        public CredentialPair()
        {
            First = UIFactorName.NoCredential;
            Second = UIFactorName.NoCredential;
        }

        public CredentialPair(String first, String second)
        {
            First = first;
            Second = second;
        }

        public bool Equals(CredentialPair other)
        {
            return other != null && String.Equals(First, other.First) && String.Equals(Second, other.Second);
        }
    }

    public class CredentialBox
    {
        public List<CredentialPair> Combinations { get; } = new List<CredentialPair>();

        public void addCredentialCombination(String factor1, String factor2)
        {
            Combinations.Add(new CredentialPair(factor1, factor2));
        }

        public bool Equals(CredentialBox other)
        {
            if (other == null || Combinations.Count != other.Combinations.Count)
            {
                return false;
            }
            for (int i = 0; i < Combinations.Count; i++)
            {
                if (!Combinations[i].Equals(other.Combinations[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
