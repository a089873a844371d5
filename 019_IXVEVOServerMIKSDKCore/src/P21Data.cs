/*
 * Converts objects to and from their unmanaged byte layout, builds three command structures with
 * preallocated array fields, and holds property key names and numeric settings as public static
 * fields.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.MIK.SDKCore
{
    class P21Data
    {
        /// <summary>
        /// Marshal.SizeOf(obj) fixes the length, so the output is exactly the unmanaged size of the
        /// object's type, copied out of a temporary global buffer.
        /// </summary>
        public static byte[] StructureToByteArray(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] ByteArray = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);

            Marshal.StructureToPtr(obj, ptr, false);
            Marshal.Copy(ptr, ByteArray, 0, size);
            Marshal.FreeHGlobal(ptr);

            return ByteArray;
        }

        /// <summary>
        /// obj must be non-null because its runtime type selects the layout. The boxed value is
        /// replaced with a new instance, not modified in place. bytearray needs at least
        /// SizeOf(obj) bytes, or Marshal.Copy throws, and any extra bytes are ignored.
        /// </summary>
        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            int size = Marshal.SizeOf(obj);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytearray, 0, ptr, size);
                obj = Marshal.PtrToStructure(ptr, obj.GetType());
            }
            finally
            {
                // The buffer is freed in finally, so it is also released when the copy or the
                // conversion throws.
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Each array field starts as a zeroed buffer of a fixed length (4, 2 and 256 bytes) rather
        /// than null.
        /// </summary>
        public static CommandType20h GenerateCommandType20hObject()
        {
            CommandType20h commandType20h = new CommandType20h
            {
                osRecoveryCounter = new byte[4],
                version = new byte[2],
                modulusPublicKey = new byte[256]
            };

            return commandType20h;
        }

        public static CommandType21h GenerateCommandType21hObject()
        {
            CommandType21h commandType21h = new CommandType21h
            {
                osRecoveryCounter = new byte[4],
                version = new byte[2],
                modulusPublicKey = new byte[256]
            };

            return commandType21h;
        }

        /// <summary>
        /// This structure has a 2-byte customFailoverRecoveryLocationSize in place of the 256-byte
        /// modulusPublicKey used by the other two.
        /// </summary>
        public static CommandType29h GenerateCommandType29hObject()
        {
            CommandType29h commandType29h = new CommandType29h
            {
                osRecoveryCounter = new byte[4],
                version = new byte[2],
                customFailoverRecoveryLocationSize = new byte[2]
            };

            return commandType29h;
        }

        /// <summary>
        /// These are mutable static fields, not constants, so a change made by any caller affects
        /// every later reader. sP21CommandCounterKey is the property key that P21Utils uses for the
        /// command counter.
        /// </summary>
        public static string sP21CertificateSKKey = "P21SignKey";
        public static string sP21CertificateKEKey = "P21KEKey";
        public static string sP21CommandCounterKey = "P21CommandCounter";
        public static string sOSRecoveryEnviromentSign = "OsRecoveryEnvironmentSign";
        public static string sOSRecoveryImageSign = "OsRecoveryImageSign";

        /// <summary>
        /// These settings are also plain static fields, so they can be changed at runtime for the
        /// whole process.
        /// </summary>
        public static int hep1stHeartbeatTimeout = 7200;
        public static int hepHeartbeatTimeout = 180;
        public static short hepRestartMax = 5;
        public static byte hepFlags = (byte)3;
        public static int hepForcedShutdownTimeout = 120;
    }
}
