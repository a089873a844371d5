/*
 * Takes a fixed 256-byte RSA modulus from a PEM RSA PUBLIC KEY block by copying bytes straight out
 * of the decoded body.
 */
using IXVEVO.Server.MIK.Logger;
using System;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class PublicKeyFromPKCS1Pem : IRsaKey
    {
        public static readonly string keyHeader = "-----BEGIN RSA PUBLIC KEY-----";
        public static readonly string keyFooter = "-----END RSA PUBLIC KEY-----";

        private string content;

        public PublicKeyFromPKCS1Pem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            // Allocated up front, so missing or misordered markers return these 256 unwritten
            // bytes rather than null.
            byte[] modulus = new byte[256];

            int startPos = content.IndexOf(keyHeader);
            int endPos = content.IndexOf(keyFooter);

            try
            {

                if (startPos != -1 && endPos != -1 && startPos < endPos)
                {
                    string publicKey = content.Substring(startPos + keyHeader.Length, endPos - startPos - keyHeader.Length).Trim();
                    // parse base64 to bytes

                    // remove data type and the length of modulus bit array,  
                    // copy rest of the IO bytes into modulus array.
                    Buffer.BlockCopy(Convert.FromBase64String(publicKey), 9, modulus, 0, modulus.Length);

                }
            }
            catch(Exception e)
            {
                // Unlike the other key readers, this one rethrows errors after logging them. A
                // decoded body shorter than 265 bytes (9 + 256) makes the copy fail and throw
                // here.
                LogService.GetInstance().Error(e.Message);
                throw;
            }

            return modulus;
        }


    }
}
