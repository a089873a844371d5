/*
 * Encodes credential combinations as numeric policy codes, decodes them again, and joins
 * combinations into display text. Each credential name maps to a single-bit code in
 * factorPairListIADisabled. A combination's code is the sum of its up to three codes, and a list
 * of combinations is stored as those sums separated by commas. Decoding takes off the largest
 * known code first, so a decoded tuple lists its credentials from highest to lowest code, not in
 * the order they were encoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;


namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    static class CredentialConverter2
    {
        //Converting list of Credential objects to comma separated int values
        public static String ConvertCredentialListToString(List<CredentialTuple> authPairs)
        {
            // Each non-zero code is appended with a trailing comma, and an empty input yields an
            // empty string.
            String listOfCodedCredentials = "";
            foreach(var item in authPairs)
            {
                uint codedCredential = ConvertCredentialPairToInt(item, factorPairListIADisabled);

                // A sum of zero means none of the three slots matched the table, for example when
                // all three hold "No credential at all", so that tuple is left out instead of
                // being written as 0.
                if (codedCredential != 0)
                    listOfCodedCredentials +=  codedCredential + ",";
            }
                
            // Removes the comma left by the last append, so codes 3 and 16 give "3,16," and then
            // "3,16".
            listOfCodedCredentials = listOfCodedCredentials.Trim(',');

            return listOfCodedCredentials;
        }
        /// <summary>
        /// Same logic as the List overload, for an ObservableCollection.
        /// </summary>
        public static String ConvertCredentialListToString(ObservableCollection<CredentialTuple> authPairs)
        {
            String listOfCodedCredentials = "";
            foreach (var item in authPairs)
            {
                uint codedCredential = ConvertCredentialPairToInt(item, factorPairListIADisabled);

                if (codedCredential != 0)
                    listOfCodedCredentials += codedCredential + ",";
            }

            listOfCodedCredentials = listOfCodedCredentials.Trim(',');
            return listOfCodedCredentials;
        }
        //To convert the comma seperated credentials as List<Credentials>
        public static ObservableCollection<CredentialTuple> ConvertStringToCredentialList2(String credString)
        {
            ObservableCollection<CredentialTuple> credPairs = new ObservableCollection<CredentialTuple>();
            char[] delimiters = { ' ', ',' };
            // Spaces and commas both separate codes and empty entries are dropped, so "3, 16" and
            // "3,,16" each give two codes, and an empty string gives an empty collection.
            String[] creds = credString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            var factorPairList = factorPairListIADisabled;
            foreach (String cred in creds)
            {
                // uint.Parse throws on any token that is not a non-negative decimal number, and
                // nothing here catches it.
                uint policyNum = uint.Parse(cred);
                CredentialTuple credPair = ConvertIntToCredentialTuple(policyNum, factorPairList);

                credPairs.Add(credPair);
            }

            return credPairs;
        }
        public static List<CredentialTuple> ConvertStringToCredentialList(String credString)
        {
            List<CredentialTuple> credPairs = new List<CredentialTuple>();
            char[] delimiters = { ' ', ',' };
            String[] creds = credString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            var factorPairList = factorPairListIADisabled;
            foreach (String cred in creds)
            {
                uint policyNum = uint.Parse(cred);
                CredentialTuple credPair = ConvertIntToCredentialTuple(policyNum, factorPairList);

                credPairs.Add(credPair);
            }

            return credPairs;
        }

        //To convert CredentialPair to int value
        public static uint ConvertCredentialPairToInt(CredentialTuple pair, Dictionary<uint, string> factorPairList)
        {
            // Each of the three loops finds the code whose name equals one slot. A name missing
            // from the table, such as "No credential at all", leaves that slot at zero.
            uint firstLevel = 0;

            foreach (var item in factorPairList)
            {
                if (item.Value == pair.Primary)
                {
                    firstLevel = item.Key;
                }
            }
            uint secondLevel = 0;
            foreach (var item in factorPairList)
            {
                if (item.Value == pair.Secondary)
                {
                    secondLevel = item.Key;
                }
            }

            uint thirdLevel = 0;
            foreach (var item in factorPairList)
            {
                if (item.Value == pair.Tertiary)
                {
                    thirdLevel = item.Key;
                }
            }

            // With single-bit codes the sum equals a bitwise OR, e.g. Password (1) + Fingerprint
            // (2) + Face (0x10) = 19.
            return firstLevel + secondLevel + thirdLevel;

        }
        //Converting int value to Credential object
        public static CredentialTuple ConvertIntToCredentialTuple(uint policyNum, Dictionary<uint, string> factorPairList)
        {
            CredentialTuple credPair = null;

            // A code that is itself a key is a single credential, so the other two slots get the
            // placeholder name.
            if (factorPairList.ContainsKey(policyNum))
            {
                credPair = new CredentialTuple { Primary = factorPairList[policyNum], Secondary = "No credential at all", Tertiary = "No credential at all"};
            }
            else
            {
                uint secondPart = 0, thirdPart = 0;
                
                string primary = "No credential at all";
                string secondary = "No credential at all";
                string tertiary = "No credential at all";
                
                // Any exception in the search is swallowed, and the slots keep whatever values
                // were set before it.
                try
                {
                    // Takes the largest key strictly below the code as primary. This works because
                    // exact keys were handled above. For example, 19 picks Face (16) and leaves 3.
                    foreach (var item in factorPairList.OrderByDescending(x => x.Key))
                    {
                        if (policyNum > item.Key)
                        {
                            primary = item.Value;
                            secondPart = policyNum - item.Key;
                            break;
                        }
                    }
                    // Takes the largest key not above the remainder as secondary, so 3 picks
                    // Fingerprint (2) and leaves 1. A remainder of 0 matches nothing and keeps the
                    // placeholder.
                    foreach (var item in factorPairList.OrderByDescending(x => x.Key))
                    {
                        if (secondPart >= item.Key)
                        {
                            secondary = item.Value;
                            thirdPart = secondPart - item.Key;
                            break;
                        }
                    }

                    // Only a remainder equal to one key becomes tertiary, so 1 gives Password and
                    // 19 decodes to Face, Fingerprint, Password. Any other remainder, including 0,
                    // keeps the placeholder.
                    if (factorPairList.ContainsKey(thirdPart))
                    {           
                        tertiary = factorPairList[thirdPart];
                    }
                }
                catch
                {

                }


                credPair = new CredentialTuple { Primary = primary, Secondary = secondary, Tertiary = tertiary};

            }

            return credPair;
        }

        //Consoloidated authentication string.
        public static String ConvertCredentialListToPropertyString(List<CredentialTuple> authPairs)
        {
            // An empty list gives an empty string. Otherwise the tuples' ToString texts are joined
            // with the resource string "or" padded by spaces, as in "A or B or C".
            if (authPairs.Count == 0) return "";

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(authPairs[0].ToString());
            if (authPairs.Count > 1)
            {
                for (int i = 1; i < authPairs.Count; i++)
                {
                    stringBuilder.Append(" " + Properties.Resources.or + " ");
                    stringBuilder.Append(authPairs[i].ToString());
                }
            }

            return stringBuilder.ToString();
        }

        public static String ConvertCredentialListToPropertyString(ObservableCollection<CredentialTuple> authPairs)
        {
            if (authPairs.Count == 0) return "";

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(authPairs[0].ToString());
            if (authPairs.Count > 1)
            {
                for (int i = 1; i < authPairs.Count; i++)
                {
                    stringBuilder.Append(" " + Properties.Resources.or + " ");
                    stringBuilder.Append(authPairs[i].ToString());
                }
            }

            return stringBuilder.ToString();
        }
        #region fields

        /// <summary>
        /// Each key is a distinct single bit, so sums of different names are unique and can be
        /// decoded. Names must match the tuple slot strings exactly, because every lookup compares
        /// by name.
        /// </summary>
        internal static Dictionary<uint, string> factorPairListIADisabled = new Dictionary<uint, string> {
                                            {0x00000001, "Password"},
                                            {0x00000002, "Fingerprint"},
                                            {0x00000004, "Smart Card"},
                                            {0x00000010, "Face"},
                                            {0x00000020, "Contactless Card"},
                                            {0x00000080, "PIN"},
                                            {0x00000100, "Proximity Card"},
                                            {0x00000200, "Bluetooth"},
                                            {0x00000800, "RSA SecureID"},
                                            {0x00001000, "Virtual Smart Card"}
                };
        #endregion
    }
}
