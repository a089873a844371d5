/*
 * Carries a version, a role ID and a UUID string marked for data-contract serialization. MachineID
 * turns the UUID into 16 bytes.
 */
using System;

using System.Runtime.Serialization;

namespace IXVEVO.Server.MIK.SDKCore
{
   
    [DataContract]
    class SignatureConfign
    {
        [DataMember]
        public byte Version { get; }
        [DataMember]
        public byte RoleID { get; }
        [DataMember]
        string UUID = null;
        public byte[] MachineID 
        {
            get 
            {
                string _guid = UUID;
                byte[] ba = new byte[16];
                int numberOfChars = 32;
                // Any length other than 32 falls back to all 0xFF bytes, and a null UUID throws
                // here.
                if (_guid.Length !=32)
                    _guid = @"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";

                for (int i = 0; i < numberOfChars; i = i + 2)
                {
                    // Each hex pair becomes one byte, so "0A1B..." gives 10, 27 and so on. A
                    // non-hex pair throws.
                    ba[i / 2] = Convert.ToByte(_guid.Substring(i, 2), 16);
                }
                return ba;
            } 
        }
        public SignatureConfign(byte version, byte roleID, string UUIDVal)
        {
            this.Version = version;
            this.RoleID = roleID;
            this.UUID = UUIDVal;
        }
    }
}
