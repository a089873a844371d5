/*
 * Holds up to three credential names, using the text "No credential at all" to mark an unused
 * slot. Equality ignores order, and ToString joins the used names with "+".
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class CredentialTuple
    {
        private string first;
        private string second;
        private string third;

        /// <summary>
        /// Every slot starts as the marker text, so the fields are never null unless a caller
        /// passes or assigns null.
        /// </summary>
        public CredentialTuple()
        {
            first = "No credential at all";
            second = "No credential at all";
            third = "No credential at all";
        }

        public CredentialTuple(string first, string second) {
            this.first = first;
            this.second = second;
            this.third = "No credential at all";
        }

        public CredentialTuple(string first, string second, string third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        public string Primary
        {
            get
            {
                return first;
            }
            set
            {
                first = value;
            }
        }

        public string Secondary
        {
            get
            {
                return second;
            }
            set
            {
                second = value;
            }
        }

        public string Tertiary
        {
            get
            {
                return third;
            }
            set
            {
                third = value;
            }
        }

        /// <summary>
        /// Checks all six orderings, so (A,B,C) equals (C,A,B); other and all fields must be
        /// non-null or the calls throw.
        /// </summary>
        public bool Equals(CredentialTuple other)
        {
            if ((first.Equals(other.first) && second.Equals(other.second) && third.Equals(other.third)) || (first.Equals(other.first) && second.Equals(other.third) && third.Equals(other.second))
                || (first.Equals(other.second) && second.Equals(other.first) && third.Equals(other.third)) || (first.Equals(other.second) && second.Equals(other.third) && third.Equals(other.first))
                || (first.Equals(other.third) && second.Equals(other.first) && third.Equals(other.second)) || (first.Equals(other.third) && second.Equals(other.second) && third.Equals(other.first)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Leaves out unused slots except Primary: ("PIN", marker, "Card") gives "PIN+Card", and
        /// ("PIN", "Card", marker) gives "PIN+Card".
        /// </summary>
        public override string ToString()
        {
            // Matching is exact string equality against the marker text, so any other spelling is
            // printed as a real credential.
            if (second == "No credential at all")
            {
                if (third == "No credential at all")
                {
                    return first;
                }
                else
                {
                    return first + "+" + third;
                }
            }
            else
            {
                if (third == "No credential at all")
                    return first + "+" + second;
                return first + "+" + second + "+" + third;
            }
        }
    }
}
