/*
 * Fills a dictionary keyed by BCUSetting with one signature string per key, using a signer that is
 * built lazily and shared. The first GenerateBEAMSignature call runs Init. Init builds a signature
 * configuration, loads the signing certificate through P21Utils and loads the anti-replay
 * counters, then creates BEAMSignatureGenerator. Init counts as done only when that generator
 * exists, so a failed attempt is retried on the next call. Reset forces a rebuild. SaveCounters
 * writes the counters back only after a successful Init.
 */
using IXVEVO.Server.MIK.Logger;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore.Helper;
using System.Runtime.Serialization;

namespace IXVEVO.Server.MIK.SDKCore
{
    class BEAMKeyManager
    {
        private static BEAMKeyManager instance = null;
        protected static ILogger log = LogService.GetInstance();
        private MIKSCCM m_MIKSCCM;
        /// <summary>
        /// Returns the one shared instance. The MIKSCCM argument is used only on the first call and
        /// is ignored after that.
        /// </summary>
        public static BEAMKeyManager Instance(MIKSCCM mikSCCM)
        {
            if (instance == null)
            {
                instance = new BEAMKeyManager(mikSCCM);
            }
            return instance;
        }
        BEAMSignatureGenerator signatureGenerator = null;
        AntiReplayCounterMgr replayCounterMgr = null;
        private BEAMKeyManager(MIKSCCM mikSCCM)
        {
            m_MIKSCCM = mikSCCM;
        }

        private static bool isInit = false;
        public static void Reset()
        {
            isInit = false;
            log.Info("BEAMKeyManager Reset is called");
        }
        private void Init()
        {
            if (!isInit)
            {
                SignatureConfign signConfign = RetrieveSignatureConfign();

                CertificateServiceProvider certServiceProvider = RetrieveCertificateConfign();

                // The counters are recreated and reloaded on every Init attempt, including
                // attempts that end without a generator.
                replayCounterMgr = new AntiReplayCounterMgr(m_MIKSCCM);
                replayCounterMgr.InitCounters();

                if (signConfign != null && certServiceProvider != null)
                {
                    signatureGenerator = new BEAMSignatureGenerator(signConfign, certServiceProvider, replayCounterMgr);
                }

                isInit = signatureGenerator != null;
                log.Info("BEAMKeyManager Init() is called");
            }
        }

        public Dictionary<BCUSetting, string> GenerateBEAMSignature(Dictionary<BCUSetting, string> keyValuePairs)
        {
            Init();
            // The keys are copied to a list first so the loop can overwrite values without
            // enumerating the dictionary it is changing. Each existing value is replaced whatever
            // it contains, and the same dictionary object is returned.
            List<BCUSetting> bCUSettings = keyValuePairs.Keys.ToList();
            foreach (var bCUSetting in bCUSettings)
            {
                string signature = signatureGenerator.GetSignature(bCUSetting);
                keyValuePairs[bCUSetting] = signature;
            }

            return keyValuePairs;
        }

        private MIKResult RetrieveSignKey(out byte[] certificateBytes)
        {
            P21Utils objUtils = new P21Utils(m_MIKSCCM);

            var result = objUtils.RetrieveP21Certificate(P21Data.sP21CertificateSKKey, out certificateBytes);
            // A non-success code is passed back unchanged. A success result with no bytes is
            // treated as an error and thrown instead.
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }

            if (certificateBytes == null)
            {
                throw new MIKCertificateFetchException();
            }
            return MIKResult.SUCCESS;
        }

        private SignatureConfign RetrieveSignatureConfign()
        {
            // Built from constants, so this never returns null and Init's null check matters only
            // for the certificate.
            SignatureConfign signatureConfign = new SignatureConfign(1, 0, "xyz");

            return signatureConfign;
        }
        private void SaveSignatureConfign(SignatureConfign signatureConfign)
        {
            MemoryStream memStream = new MemoryStream();
            DataContractSerializer dcs = new DataContractSerializer(typeof(SignatureConfign));
            dcs.WriteObject(memStream, signatureConfign);

            string signatureConfignString = memStream.ToString();
        }

        private CertificateServiceProvider RetrieveCertificateConfign()
        {
            byte[] certKey;
            var result = RetrieveSignKey(out certKey);
            // Any failure code becomes null, which stops Init from creating a generator.
            // Exceptions thrown by RetrieveSignKey pass through to the caller.
            if(result == MIKResult.SUCCESS)
            {
                CertificateServiceProvider certificateServiceProvider = new CertificateServiceProvider(certKey, "");
                return certificateServiceProvider;
            }

            return null;
        }

        public void SaveCounters()
        {
            if(isInit)
                replayCounterMgr.SaveCounters();
        }
    }
}
