/*
 * Converts objects to bytes for the wire and back: JSON through LitJson for classes, marshalled
 * memory layout for structs, and a 2-byte length prefix that lets several structs share one
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace VELNELIA.VALDEZO
{
    public static class SocketTools
    {
        /// <summary>
        ///  将类型对象值类型序列化成JSON字符串,再转换为字节数组
        /// </summary>
        public static byte[] ClassToBytes(object classObj)
        {
            if (classObj == null)
                return null;
            return Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(classObj));
        }

        /// <summary>
        /// 将JSON字符反序列化成类对象数据
        /// </summary>
        public static T BytesToClass<T>(byte[] bytes)
        {
            if (bytes == null)
                return default(T);
            return LitJson.JsonMapper.ToObject<T>(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// 将结构体对象序列化成byte数组
        /// </summary>
        public static byte[] StructToBytes(object structObj)
        {
            // Marshals the struct into a temporary unmanaged buffer of Marshal.SizeOf bytes and
            // copies it out; the finally frees the buffer even if marshalling throws.
            int size = Marshal.SizeOf(structObj);
            IntPtr intPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structObj, intPtr, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(intPtr, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// 将byte数组反序列化成结构体对象
        /// </summary>
        public static T BytesToStruct<T>(byte[] bytes)
        {
            Type type = typeof(T);
            // Reads exactly Marshal.SizeOf(T) bytes from the start of the array, so the array must
            // be at least that long, and any extra bytes are ignored.
            int size = Marshal.SizeOf(type);
            IntPtr intPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, intPtr, size);
                return (T)Marshal.PtrToStructure(intPtr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// 数据打包
        /// </summary>
        public static byte[] Pack(object obj)
        {
            // Record layout: a 2-byte length from BitConverter in the machine's byte order, then
            // the struct bytes. An 8-byte struct packs to 10 bytes, starting 08 00 on a
            // little-endian machine.
            short dataLength = (short)Marshal.SizeOf(obj);
            byte[] lengthBytes = BitConverter.GetBytes(dataLength);
            byte[] dataBytes = StructToBytes(obj);
            byte[] bytes = new byte[lengthBytes.Length + dataBytes.Length];
            Array.Copy(lengthBytes, 0, bytes, 0, lengthBytes.Length);
            Array.Copy(dataBytes, 0, bytes, lengthBytes.Length, dataBytes.Length);
            return bytes;
        }

        /// <summary>
        /// 数据解包
        /// </summary>
        public static List<T> SplitPack<T>(byte[] bytes, int index)
        {
            // Reads records from index onward until it meets a length of zero or less, so the
            // buffer needs such a terminator, for example two zero bytes after the last record.
            // With two 8-byte records at index 0, it reads at 0 and 10 and stops at 20.
            List<T> datas = new List<T>();
            while (true)
            {
                byte[] head = new byte[2];
                int position = index + 2;
                Array.Copy(bytes, index, head, 0, 2);
                short dataLength = BitConverter.ToInt16(head, 0);
                if (dataLength > 0)
                {
                    byte[] dataBytes = new byte[dataLength];
                    Array.Copy(bytes, position, dataBytes, 0, dataLength);
                    datas.Add(BytesToStruct<T>(dataBytes));
                    index = position + dataLength;
                }
                else
                    break;
            }
            return datas;
        }
    }
}
