/*
 * Defines the four concrete pre-boot Wi-Fi profile kinds by naming the ProfileBase fields each
 * must carry and those it may carry. ProfileBase reads these name lists through reflection to
 * validate, serialize, deserialize and convert profiles.
 */
namespace IXVEVO.Server.MIK.BCU.UI.PrebootWifi
{
    /// <summary>Network secured by a shared password.</summary>
    public class ProfilePersonal : ProfileBase
    {
        public override ProfileType EnumType => ProfileType.Personal;
        /// <summary>
        /// Each access builds a new array. The names must match public fields of ProfileBase
        /// exactly, because GetType().GetField returns null for a name it cannot find.
        /// </summary>
        protected override string[] RequiredFieldNames => new[] { nameof(SSID), nameof(Password) };
        protected override string[] OptionalFieldNames => new[] { nameof(AutoConnect), nameof(ScanAnyway) };
    }

    /// <summary>Enterprise network authenticated by certificate (EAP-TLS).</summary>
    public class ProfileEapTls : ProfileBase
    {
        public override ProfileType EnumType => ProfileType.EapTls;
        /// <summary>
        /// CaCert takes Password's place, so a TLS profile's password is never serialized, and
        /// ValidatePassword returns true for it.
        /// </summary>
        protected override string[] RequiredFieldNames => new[] { nameof(SSID), nameof(CaCert) };
        protected override string[] OptionalFieldNames => new[] { nameof(AutoConnect), nameof(ScanAnyway) };
    }

    /// <summary>Enterprise network authenticated by password in a TLS tunnel (EAP-TTLS).</summary>
    public class ProfileEapTtls : ProfileBase
    {
        public override ProfileType EnumType => ProfileType.EapTtls;
        protected override string[] RequiredFieldNames => new[] { nameof(SSID), nameof(Password) };
        /// <summary>
        /// CaCert is optional here, so Serialize omits it when empty and VerifyRequiredFields does
        /// not report it.
        /// </summary>
        protected override string[] OptionalFieldNames => new[] { nameof(CaCert), nameof(AutoConnect), nameof(ScanAnyway) };
    }

    /// <summary>Enterprise network authenticated by password in a protected tunnel (PEAP).</summary>
    public class ProfileEapPeap : ProfileBase
    {
        public override ProfileType EnumType => ProfileType.EapPeap;
        protected override string[] RequiredFieldNames => new[] { nameof(SSID), nameof(Password) };
        protected override string[] OptionalFieldNames => new[] { nameof(CaCert), nameof(AutoConnect), nameof(ScanAnyway) };
    }
}
