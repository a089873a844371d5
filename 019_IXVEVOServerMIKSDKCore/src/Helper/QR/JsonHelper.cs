/*
 * Adds a ToJson extension that turns any object into a JSON string with
 * DataContractJsonSerializer, as used by KeyEnrollmentModulus.
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    public static class JsonHelper
    {
        /// <summary>
        /// The serializer writes UTF-8 into memory. The stream is rewound before reading, or
        /// ReadToEnd would start at the end and return an empty string.
        /// </summary>
        public static string ToJson<T>(this T myObj)
        {
            string result = null;
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                dataContractJsonSerializer.WriteObject(memoryStream, myObj);
                memoryStream.Position = 0L;
                using StreamReader streamReader = new StreamReader(memoryStream);
                result = streamReader.ReadToEnd();
            }

            return result;
        }
    }
}
