/*
 * Internal contract that returns a modulus string and saves a QR file.
 */
using System;

namespace IXVEVO.Server.MIK.SDKCore.Helper
{
    internal interface ILocalAccessKey
    {
        String GetModulus();
        String SaveQRFile(String path, String keyEnrollmentData);
    }
}
