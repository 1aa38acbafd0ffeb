using System;
using System.Runtime.InteropServices;
using System.Text;

namespace pelrefen.yh_sdk
{
    /// <summary>
    /// Passes strings to native code as NUL-terminated UTF-8 and reads native UTF-8 strings back up
    /// to their terminator. Named by every DllImport of ConvertAgent, and used directly on the
    /// buffers the SDK returns.
    /// </summary>
    public class UTF8Marshaler : ICustomMarshaler
    {
        private static readonly UTF8Marshaler m_Instance = new UTF8Marshaler(); // 共享实例

        /// <summary>
        /// Called by the runtime to get the marshaler that a DllImport names.
        /// </summary>
        public static ICustomMarshaler GetInstance(String cookie)
        {
            return m_Instance;
        }

        /// <summary>
        /// The UTF-8 bytes of str followed by one NUL byte, or null for a null string.
        /// </summary>
        internal static Byte[] GetBytes(String str)
        {
            if (str == null)
            {
                return null;
            }
            Byte[] strBytes = new Byte[Encoding.UTF8.GetByteCount(str) + 1];
            Encoding.UTF8.GetBytes(str, 0, str.Length, strBytes, 0);
            return strBytes;
        }

        /// <summary>
        /// Copies the string into memory from AllocHGlobal, which CleanUpNativeData frees.
        /// </summary>
        public IntPtr MarshalManagedToNative(Object managedObj)
        {
            Byte[] strBytes = GetBytes((String)managedObj);
            if (strBytes == null)
            {
                return IntPtr.Zero;
            }
            IntPtr nativeData = Marshal.AllocHGlobal(strBytes.Length);
            Marshal.Copy(strBytes, 0, nativeData, strBytes.Length);
            return nativeData;
        }

        /// <summary>
        /// Reads a UTF-8 string up to its terminator. The native memory is not freed.
        /// </summary>
        public Object MarshalNativeToManaged(IntPtr nativeData)
        {
            if (nativeData == IntPtr.Zero)
            {
                return null;
            }
            int length = 0;
            while (Marshal.ReadByte(nativeData, length) != 0)
            {
                ++length;
            }
            Byte[] strBytes = new Byte[length];
            Marshal.Copy(nativeData, strBytes, 0, length);
            return Encoding.UTF8.GetString(strBytes);
        }

        public void CleanUpNativeData(IntPtr nativeData)
        {
            Marshal.FreeHGlobal(nativeData);
        }

        public void CleanUpManagedData(Object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
