using System;
using System.IO;
using IXVEVO.Server.MIK.SDKCore.Helper;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Makes the BEAM "authString" of one BIOS setting: the signed payload (version, role, machine ID,
    /// setting anti-replay counter, setting name and value in UTF-16) signed with the stored P21 signing key.
    /// The authString is base64 of header || signature, where the header is the payload without name and value.
    /// </summary>
    class BEAMSignatureGenerator
    {
        private readonly SignatureConfign signatureConfign;
        private readonly CertificateServiceProvider certificateServiceProvider;
        private readonly AntiReplayCounterMgr antiReplayCounterMgr;

        public BEAMSignatureGenerator(SignatureConfign signConfign, CertificateServiceProvider certServiceProvider, AntiReplayCounterMgr replayCounterMgr)
        {
            signatureConfign = signConfign;
            certificateServiceProvider = certServiceProvider;
            antiReplayCounterMgr = replayCounterMgr;
        }

        public string GetSignature(BCUSetting bcuSetting)
        {
            // false selects the setting counter (true is the action counter)
            uint counter = antiReplayCounterMgr.GetARCounter(false);

            byte[] header;
            using (MemoryStream headerStream = new MemoryStream())
            {
                headerStream.WriteByte(signatureConfign.Version);
                headerStream.WriteByte(signatureConfign.RoleID);
                byte[] machineID = signatureConfign.MachineID;
                headerStream.Write(machineID, 0, machineID.Length);
                byte[] counterBytes = BitConverter.GetBytes(counter);
                headerStream.Write(counterBytes, 0, counterBytes.Length);
                header = headerStream.ToArray();
            }

            byte[] signedData;
            using (MemoryStream dataStream = new MemoryStream())
            {
                dataStream.Write(header, 0, header.Length);
                byte[] name = bcuSetting.SettingName;
                dataStream.Write(name, 0, name.Length);
                byte[] value = bcuSetting.SettingValue;
                dataStream.Write(value, 0, value.Length);
                signedData = dataStream.ToArray();
            }

            byte[] signature = certificateServiceProvider.SignDataBuffer(signedData);

            byte[] authData = new byte[header.Length + signature.Length];
            Buffer.BlockCopy(header, 0, authData, 0, header.Length);
            Buffer.BlockCopy(signature, 0, authData, header.Length, signature.Length);
            return Convert.ToBase64String(authData);
        }
    }
}
