using System;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.MIK.SDKCore
{
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType03h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] hepCommandCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] hep1stHeartbeatTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] hepHeartbeatTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] hepRestartMax;
        public byte flags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] forcedShutdownTimeout;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType04h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] hepCommand;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] hepCommandCounter;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType07h
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] hepManifestCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] hepTotalManifestSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] hepSHA256ManifestDigest;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType08h
    {
        public byte[] hepManifestData;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType11h
    {
        public byte bapSize;

        /// BYTE[64]                -   Pg 10 of IXVEVO Sure ADMIN Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] bap;

        /// BYTE[]
        public byte[] kekCertificate;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType12h
    {
        /// BYTE[4]                 -   Pg 10 of IXVEVO Sure ADMIN Key Provisioning for the Datacenter (UINT32 counter, 0–4G)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] p21Counter;

        /// BYTE[256]               -   Pg 10 of IXVEVO Sure ADMIN Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] p21SignPublicKeyModulus;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType20h
    {
        /// BYTE[4]                 -   UINT32 counter, 0–4G -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;

        /// BYTE[2]                 -   BCD “4.60” -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] version;

        /// BYTE [256]              -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] modulusPublicKey;

        public byte userNameSize;
        public byte[] username;

        public byte passwordSize;
        public byte[] password;

        public byte[] customRecoveryEnvironmentLocation;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType21h
    {
        /// BYTE[4]                 -   UINT32 counter, 0–4G    -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;

        /// BYTE[2]                 -   BCD “4.60”  -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] version;

        /// BYTE [256]              -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] modulusPublicKey;

        public byte userNameSize;
        public byte[] username;

        public byte passwordSize;
        public byte[] password;
        public byte[] customRecoveryLocation;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType23h
    {
        /// BYTE[4]                 -   UINT32 counter, 0–4G    -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;
        public byte provisionType;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType24h
    {

        /// BYTE[4]                 -   UINT32 counter, 0–4G    -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] biosConfigurationFlags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] reConfigurationFlags;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType26h
    {
        /// BYTE[4]                 -   UINT32 counter, 0–4G    -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;
        public byte dayOfTheWeek;
        public byte hour;
        public byte minute;
        public byte windowsSize;
    }
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommandType29h
    {
        /// BYTE[4]                 -   UINT32 counter, 0–4G    -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] osRecoveryCounter;

        /// BYTE[2]                 -   BCD “4.60” -   Pg 10 of IXVEVO Sure Recover Key Provisioning for the Datacenter
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] version;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte indexFailover;

        public byte userNameSize;
        public byte[] username;

        public byte passwordSize;
        public byte[] password;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] customFailoverRecoveryLocationSize;
        public byte[] customFailOverRecoveryLocation;
    }
}
