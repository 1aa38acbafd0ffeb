using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace pelrefen.yh_sdk
{
    /// <summary>
    /// Turns ConvertAgent's arguments into what the native SDK takes: JSON text for dictionaries and
    /// permissions, and exactly one AllocHGlobal block per object, which ConvertAgent frees with
    /// one FreeHGlobal. Strings inside a block are NUL-terminated UTF-8, and they and any image
    /// bytes live in that same block, after its header; the header's pointers point at them (NULL
    /// for a null string or array). P below is the pointer size.
    /// </summary>
    public static class DataCodec
    {
        #region "Encode"

        /// <summary>
        /// dict as a JSON object; a null dict leaves jsonStr as it was.
        /// </summary>
        public static void EncodeData(Dictionary<String, String> dict, ref String jsonStr)
        {
            if (dict != null)
            {
                jsonStr = JsonConvert.SerializeObject(dict);
            }
        }

        /// <summary>
        /// permissions as a JSON object of its fields; null permissions leave jsonStr as it was.
        /// </summary>
        public static void EncodeData(Permissions permissions, ref String jsonStr)
        {
            if (permissions != null)
            {
                jsonStr = JsonConvert.SerializeObject(permissions);
            }
        }

        /// <summary>
        /// Block: int pageIndex at 0, then double x, y, width, height at 8, 16, 24, 32.
        /// </summary>
        public static IntPtr EncodeData(MarkPosition markPosition)
        {
            IntPtr block = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MarkPosition)));
            Marshal.StructureToPtr(markPosition, block, false);
            return block;
        }

        /// <summary>
        /// Block: char* text at 0, char* fontName at P, double fontSize at 2P, then the strings.
        /// </summary>
        public static IntPtr EncodeData(TextInfo textInfo)
        {
            IntPtr block = AllocBlock(2 * IntPtr.Size + 8, UTF8Marshaler.GetBytes(textInfo.Text), UTF8Marshaler.GetBytes(textInfo.FontName));
            Marshal.WriteInt64(block, 2 * IntPtr.Size, BitConverter.DoubleToInt64Bits(textInfo.FontSize));
            return block;
        }

        /// <summary>
        /// Block: unsigned char* imageData at 0, char* imageType at P, int imageDataLen at 2P,
        /// int printable at 2P+4, int visible at 2P+8 (1 or 0), then the bytes and the type.
        /// </summary>
        public static IntPtr EncodeData(ImageInfo imageInfo)
        {
            IntPtr block = EncodeImage(2 * IntPtr.Size + 12, imageInfo.ImageData, imageInfo.ImageType);
            Marshal.WriteInt32(block, 2 * IntPtr.Size + 4, Convert.ToInt32(imageInfo.Printable));
            Marshal.WriteInt32(block, 2 * IntPtr.Size + 8, Convert.ToInt32(imageInfo.Visible));
            return block;
        }

        /// <summary>
        /// Block: the bytes as they are.
        /// </summary>
        public static IntPtr EncodeData(Byte[] data)
        {
            IntPtr block = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, block, data.Length);
            return block;
        }

        /// <summary>
        /// One block per image: unsigned char* imageData at 0, char* imageType at P,
        /// int imageDataLen at 2P (the start of an ImageInfo block), then the bytes and the type.
        /// A null list gives a null array.
        /// </summary>
        public static IntPtr[] EncodeData(List<ImgInfo> imgInfoList)
        {
            return imgInfoList == null ? null
                : imgInfoList.ConvertAll(imgInfo => EncodeImage(2 * IntPtr.Size + 4, imgInfo.ImageData, imgInfo.ImageType)).ToArray();
        }

        /// <summary>
        /// One block per attachment: char* name at 0, char* filePath at P, then the strings. A null
        /// list gives a null array.
        /// </summary>
        public static IntPtr[] EncodeData(List<AttachmentInfo> attachList)
        {
            return attachList == null ? null
                : attachList.ConvertAll(attach => AllocBlock(2 * IntPtr.Size, UTF8Marshaler.GetBytes(attach.Name), UTF8Marshaler.GetBytes(attach.FilePath))).ToArray();
        }

        /// <summary>
        /// An image block: imageData and imageType pointers, then int imageDataLen at 2P.
        /// </summary>
        private static IntPtr EncodeImage(int headerSize, Byte[] imageData, String imageType)
        {
            IntPtr block = AllocBlock(headerSize, imageData, UTF8Marshaler.GetBytes(imageType));
            Marshal.WriteInt32(block, 2 * IntPtr.Size, imageData == null ? 0 : imageData.Length);
            return block;
        }

        /// <summary>
        /// Allocates one block of headerSize bytes followed by each part in turn, and points the
        /// header's first pointers at the parts, in order (NULL for a null part).
        /// </summary>
        private static IntPtr AllocBlock(int headerSize, params Byte[][] parts)
        {
            int blockSize = headerSize;
            foreach (Byte[] part in parts)
            {
                blockSize += (part == null ? 0 : part.Length);
            }
            IntPtr block = Marshal.AllocHGlobal(blockSize);
            int offset = headerSize;
            for (int i = 0; i < parts.Length; ++i)
            {
                IntPtr partPtr = IntPtr.Zero;
                if (parts[i] != null)
                {
                    partPtr = IntPtr.Add(block, offset);
                    Marshal.Copy(parts[i], 0, partPtr, parts[i].Length);
                    offset += parts[i].Length;
                }
                Marshal.WriteIntPtr(block, i * IntPtr.Size, partPtr);
            }
            return block;
        }

        #endregion

        #region "Decode"

        /// <summary>
        /// Adds the JSON array's objects to metasList, which is created when null.
        /// </summary>
        public static void DecodeData(String jsonStr, ref List<Dictionary<String, String>> metasList)
        {
            if (metasList == null)
            {
                metasList = new List<Dictionary<String, String>>();
            }
            metasList.AddRange(JsonConvert.DeserializeObject<List<Dictionary<String, String>>>(jsonStr));
        }

        /// <summary>
        /// Sets each member of the JSON object in dict, which is created when null.
        /// </summary>
        public static void DecodeData(String jsonStr, ref Dictionary<String, String> dict)
        {
            DecodeInto(jsonStr, ref dict);
        }

        /// <summary>
        /// Sets each member of the JSON object (K-序号, V-文本内容) in textDict, which is created
        /// when null.
        /// </summary>
        public static void DecodeData(String jsonStr, ref Dictionary<int, String> textDict)
        {
            DecodeInto(jsonStr, ref textDict);
        }

        private static void DecodeInto<TKey>(String jsonStr, ref Dictionary<TKey, String> dict)
        {
            if (dict == null)
            {
                dict = new Dictionary<TKey, String>();
            }
            foreach (KeyValuePair<TKey, String> pair in JsonConvert.DeserializeObject<Dictionary<TKey, String>>(jsonStr))
            {
                dict[pair.Key] = pair.Value;
            }
        }

        #endregion
    }
}
