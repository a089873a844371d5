/*
 * Decides whether a new credential combination may join an existing policy list and, when it may
 * not, which existing credentials cause the conflict. IsAddAllowed runs its checks in a fixed
 * order and returns at the first failure. The checks are: primary equal to secondary, an exact
 * duplicate, a part of the new combination already allowed on its own or as a smaller pair, and
 * the new combination already covered inside an existing pair or triple. Empty slots hold the text
 * "No credential at all", and all comparisons are exact string matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    static class CredentialValidator2
    {
        public static CredentialValidationResult IsAddAllowed(List<CredentialTuple> credentialList, CredentialTuple input, out List<string> credentialStrings)
        {
            // Starts empty, so INVALID and DUPLICATE return no names. Each later helper replaces
            // the list, and on SUCCESS the last helper has added nothing, so it is empty too.
            credentialStrings = new List<string>();
            // Order matters: a tuple that fails several checks reports only the first one it
            // fails.
            if (!bothUniqueCredential(input))
            {
                return CredentialValidationResult.INVALID;
            }
            else if (isDuplicateCombination(credentialList, input))
            {
                return CredentialValidationResult.DUPLICATE;
            }
            else
            {
                bool isPresent = isPrimaryPresentAlone(credentialList, input, out credentialStrings);
                if (isPresent)
                    return CredentialValidationResult.PRIMARY_PRESENT_ALONE;
                else
                {
                    // Reached only when no smaller piece is allowed alone, so the returned names
                    // come from this second check.
                    isPresent = isSinglePrimaryPresentInCombination(credentialList, input, out credentialStrings);
                    if (isPresent)
                    {
                        return CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION;
                    }
                }


            }


            return CredentialValidationResult.SUCCESS;
        }

        private static bool isDuplicateCombination(List<CredentialTuple> credentialList, CredentialTuple input)
        {
            foreach (var current in credentialList)
            {
                // Equality is decided by CredentialTuple.Equals.
                if (current.Equals(input))
                    return true;
            }

            return false;
        }

        private static bool bothUniqueCredential(CredentialTuple input)
        {
            // Only Primary and Secondary are compared, so the result is false exactly when they
            // hold the same name.
            if (input.Primary.Equals(input.Secondary))
                return false;

            return true;
        }

        /// <summary>
        /// Returns true when a smaller piece of the input is already listed, and collects those
        /// entries. For a triple, it counts singles matching any of its names and pairs made of any
        /// two of them. For a pair, it counts singles matching either name. A single input always
        /// returns false. Example: with Password alone listed, adding Password + Fingerprint
        /// returns true with [Password].
        /// </summary>
        private static bool isPrimaryPresentAlone(List<CredentialTuple> credentialList, CredentialTuple input, out List<string> credentialStrings)
        {
            credentialStrings = new List<string>();

            bool isPresent = false;
            //If tertiary is set, check whether each one is already present alone. If any one of them or combiation of any 2 are present, and since current
            //is going to be a triple combo, error should produce errors.
            if (!input.Tertiary.Equals("No credential at all"))
            {
                //Is primary of input present alone?
                foreach (var current in credentialList)
                {
                    // An existing entry counts as a single when its Secondary slot holds the
                    // placeholder.
                    if (current.Primary.Equals(input.Primary) && current.Secondary.Equals("No credential at all"))
                    {
                        isPresent = true;
                        if (!credentialStrings.Contains(current.Primary))
                            credentialStrings.Add(current.Primary);
                    }
                }

                //Is secondary of input present alone?
                foreach (var current in credentialList)
                {
                    if (current.Primary.Equals(input.Secondary) && current.Secondary.Equals("No credential at all"))
                    {
                        isPresent = true;
                        if (!credentialStrings.Contains(current.Primary))
                            credentialStrings.Add(current.Primary);
                    }
                }

                //Is this combination tertiary present alone?
                foreach (var current in credentialList)
                {
                    if (current.Primary.Equals(input.Tertiary) && current.Secondary.Equals("No credential at all"))
                    {
                        isPresent = true;
                        if (!credentialStrings.Contains(current.Primary))
                            credentialStrings.Add(current.Primary);
                    }
                }

                //Is primary + combination of given primary and secondary already present?
                foreach (var current in credentialList)
                {
                    // Pairs are recorded by their ToString text, not by name, and the Contains
                    // checks keep each name or text once.
                    if (current.Primary.Equals(input.Primary) && current.Secondary.Equals(input.Secondary) && current.Tertiary.Equals("No credential at all"))
                    {
                        isPresent = true;
                        if (!credentialStrings.Contains(current.ToString()))
                        {                               
                            credentialStrings.Add(current.ToString());
                        }                               
                    }
                }

                //Is primary + combination of any 2 of the 3 present?
                foreach (var current in credentialList)
                {
                    // Matches a pair in either order built from any two of the three input names.
                    // For example, Fingerprint + Password is caught for the input Password,
                    // Fingerprint, Face.
                    if ((current.Primary.Equals(input.Primary) || current.Primary.Equals(input.Secondary) || current.Primary.Equals(input.Tertiary)) && (current.Secondary.Equals(input.Primary) || current.Secondary.Equals(input.Secondary) || current.Secondary.Equals(input.Tertiary)) && current.Tertiary.Equals("No credential at all"))
                    {
                        isPresent = true;
                        if (!credentialStrings.Contains(current.ToString()))
                        {                               
                            credentialStrings.Add(current.ToString());
                        }
                            
                    }
                }
            }
            else
            {
                //If tertiary is not set, that means user is trying to add credentials with single level or double level.
                if (!input.Secondary.Equals("No credential at all"))
                {
                    //Find single credential primary combination
                    foreach (var current in credentialList)
                    {
                        // Unlike the triple branch, names here are added without a duplicate
                        // check.
                        if (current.Primary.Equals(input.Primary) && current.Secondary.Equals("No credential at all"))
                        {
                            isPresent = true;
                            credentialStrings.Add(current.Primary);
                        }
                    }

                    //Find single credential secondary combination
                    foreach (var current in credentialList)
                    {
                        if (current.Primary.Equals(input.Secondary) && current.Secondary.Equals("No credential at all"))
                        {
                            isPresent = true;
                            credentialStrings.Add(current.Primary);
                        }
                    }
                }
            }
                        
            return isPresent;
        }


        /// <summary>
        /// Returns true when the input is already covered by a larger existing entry. A single
        /// input matches any entry holding it as Primary or Secondary. For example, adding Password
        /// while Password + Fingerprint exists returns [Password, Fingerprint], and a placeholder
        /// Secondary is added as well. A pair input matches any pair or triple containing both of
        /// its names. A triple input never matches here.
        /// </summary>
        private static bool isSinglePrimaryPresentInCombination(List<CredentialTuple> credentialList, CredentialTuple input, out List<string> credentialStrings)
        {
            bool isPresent =false;
            credentialStrings = new List<string>();
            //Is the incoming primary credential in another cred list as single?
            if (input.Secondary.Equals("No credential at all"))
            {
                foreach (var current in credentialList)
                {
                    if (current.Primary.Equals(input.Primary) || current.Secondary.Equals(input.Primary))
                    {
                        isPresent = true;
                        credentialStrings.Add(current.Primary);
                        credentialStrings.Add(current.Secondary);
                    }
                }
            }
            else if (input.Tertiary.Equals("No credential at all"))
            {
                //Is the incoming primary credential in another cred list in two level list?
                foreach (var current in credentialList)
                {

                    if (current.Tertiary.Equals("No credential at all"))
                    {
                        // Both input names must appear in the existing pair's two slots, in either
                        // order.
                        if ((current.Primary.Equals(input.Primary) || current.Secondary.Equals(input.Primary)) && (current.Primary.Equals(input.Secondary) || current.Secondary.Equals(input.Secondary)))
                        {
                            isPresent = true;
                            credentialStrings.Add(current.Primary);
                            credentialStrings.Add(current.Secondary);
                        }
                    }
                    else if (!current.Tertiary.Equals("No credential at all"))
                    {
                        // For an existing triple, the two input names may sit in any of its three
                        // slots, so Password + Face matches Face, Fingerprint, Password.
                        if ((current.Primary.Equals(input.Primary) || current.Secondary.Equals(input.Primary) || current.Tertiary.Equals(input.Primary)) && (current.Primary.Equals(input.Secondary) || current.Secondary.Equals(input.Secondary) || current.Tertiary.Equals(input.Secondary) ))
                        {
                            isPresent = true;
                            credentialStrings.Add(current.Primary);
                            credentialStrings.Add(current.Secondary);
                            if(!current.Tertiary.Equals("No credential at all"))
                                credentialStrings.Add(current.Tertiary);
                        }
                    }

                }
            }

            return isPresent;
        }


        
    }
}
