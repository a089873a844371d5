/*
 * Checks CredentialConverter2 and CredentialValidator2. A comma-separated code string converts to
 * CredentialTuple entries and back to the same string, and to a summary that joins entries with "
 * or " and combined credentials with "+". IsAddAllowed classifies a new tuple against the allowed
 * list and returns the credential names it conflicts with.
 */
using System.Collections.Generic;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity;
using Xunit;

namespace IXVEVO.ClientSecurity.Tests
{
    /// <summary>The logon and session policy credentials: stored codes, the summary text and the add rules.</summary>
    public class CredentialTests
    {
        /// <summary>
        /// The slot text that marks an empty position in a CredentialTuple.
        /// </summary>
        private const string None = "No credential at all";

        [Fact]
        public void PolicyCodes_DecodeToCredentials_AndEncodeBackToTheSameCodes()
        {
            // the default logon policy plus a triple (PIN + Fingerprint + Password = 0x80 + 2 + 1)
            List<CredentialTuple> list = CredentialConverter2.ConvertStringToCredentialList("1,4,16,32,2,640,4096,131");

            Assert.Equal("Password or Smart Card or Face or Contactless Card or Fingerprint or Bluetooth+PIN or Virtual Smart Card or PIN+Fingerprint+Password",
                CredentialConverter2.ConvertCredentialListToPropertyString(list));
            // Round-tripping keeps both the order and the values of the codes.
            Assert.Equal("1,4,16,32,2,640,4096,131", CredentialConverter2.ConvertCredentialListToString(list));
        }

        [Fact]
        public void PairWithEmptyMiddleSlot_IsEncodedAndShownAsAPair()
        {
            // Password (1) plus Fingerprint (2) encodes to 3. The empty middle slot adds nothing
            // to the code, and "+" joins only the filled slots.
            var list = new List<CredentialTuple> { new CredentialTuple("Password", None, "Fingerprint") };

            Assert.Equal("3", CredentialConverter2.ConvertCredentialListToString(list));
            Assert.Equal("Password+Fingerprint", CredentialConverter2.ConvertCredentialListToPropertyString(list));
        }

        /// <summary>
        /// Each row holds the input tuple, the expected result and the expected conflict names,
        /// where null skips the name check. Password twice gives INVALID. Smart Card+Fingerprint is
        /// an allowed pair in the other order, giving DUPLICATE. Face+Password contains Password,
        /// which is allowed alone, giving PRIMARY_PRESENT_ALONE with ["Password"]. Fingerprint
        /// alone already sits in an allowed combination, giving PRIMARY_PRESENT_IN_COMBINATION.
        /// Face+PIN gives SUCCESS.
        /// </summary>
        public static IEnumerable<object[]> Additions()
        {
            yield return new object[] { new CredentialTuple("Password", "Password"), CredentialValidationResult.INVALID, new string[0] };
            yield return new object[] { new CredentialTuple("Smart Card", "Fingerprint"), CredentialValidationResult.DUPLICATE, new string[0] };
            yield return new object[] { new CredentialTuple("Face", "Password"), CredentialValidationResult.PRIMARY_PRESENT_ALONE, new[] { "Password" } };
            yield return new object[] { new CredentialTuple("Fingerprint", None), CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION, null };
            yield return new object[] { new CredentialTuple("Face", "PIN"), CredentialValidationResult.SUCCESS, new string[0] };
        }

        [Theory]
        [MemberData(nameof(Additions))]
        public void IsAddAllowed_JudgesTheNewCombinationAgainstTheAllowedOnes(CredentialTuple input, CredentialValidationResult expected, string[] conflicts)
        {
            var allowed = new List<CredentialTuple> { new CredentialTuple("Password", None), new CredentialTuple("Fingerprint", "Smart Card") };

            Assert.Equal(expected, CredentialValidator2.IsAddAllowed(allowed, input, out List<string> credentialStrings));
            // The PRIMARY_PRESENT_IN_COMBINATION row passes null, so its returned names go
            // unchecked.
            if (conflicts != null)
            {
                Assert.Equal(conflicts, credentialStrings);
            }
        }
    }
}
