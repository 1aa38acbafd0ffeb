/*
 * Wraps the native library yh_convert_sdk.dll in one class. The class converts Office and image
 * files to OFD or PDF, adds image or text marks, sets OFD permissions, and reads metadata, file
 * information and text. A constructor initializes the SDK and stores an agent handle, which every
 * conversion call then receives; Dispose or the finalizer releases that handle. Public methods
 * check the handle and their arguments, turn managed inputs into strings from
 * DataCodec.EncodeData, joined path strings or unmanaged pointers, and call one native export.
 * Conversion and marking methods treat a returned status of 0 as success. Methods that return data
 * read a native buffer through UTF8Marshaler, decode it with DataCodec.DecodeData and hand it back
 * to YH_DeleteMem; pointers this class allocates are released with Marshal.FreeHGlobal after the
 * call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace pelrefen.yh_sdk
{
    /// <summary>
    /// Holds one native agent handle from construction until Dispose or finalization. Every
    /// constructor call also runs the SDK-wide initializer again, so two instances initialize the
    /// SDK twice.
    /// </summary>
    public class ConvertAgent : IDisposable
    {
        // 定义ConvertAgentType枚举
        public enum ConvertAgentType
        {
            /// <summary>
            /// Convert.ToInt32 sends this value as the first argument of YH_InitAgent, so the
            /// number itself is what the native side sees; renumbering it changes which transport
            /// is requested.
            /// </summary>
            HTTP = 0, // http调用方式
            /// <summary>
            /// Sent as 1 to YH_InitAgent by the same Convert.ToInt32 call.
            /// </summary>
            MQ = 1 // mq调用方式
        }
        /// <summary>
        /// Zero means no usable agent, either because YH_InitAgent returned zero or because Dispose
        /// cleared it. Every public method that calls a native export with it first checks for zero
        /// and returns false.
        /// </summary>
        private IntPtr m_Agent; // 转换代理句柄
        /// <summary>
        /// Each wrapper compares the native return value with this constant alone, so any other
        /// value, whether 1, a negative number or anything else, is reported as false.
        /// </summary>
        private const int YH_CONVERT_STATUS_OK = 0; // 状态码-成功
        private const int YH_CONVERT_STATUS_ERROR = 1; // 状态码-失败
        /// <summary>
        /// Joins path lists into the single string the multi-file exports take; for example,
        /// ["a.docx", "b.docx"] becomes "a.docx||b.docx", and a one-item list is sent with no
        /// separator at all.
        /// </summary>
        private const string MULTI_FILE_PATH_SEPARATOR = "||"; // 多文件路径分割符

        #region "DllImport"

        /// <summary>
        /// Called by the constructor that takes only a base URL, before the agent is created. Its
        /// return value is not read.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_InitSDK(); // DllImport-初始化SDK

        /// <summary>
        /// Used by the config-file constructor instead of YH_InitSDK. Strings go through the custom
        /// marshaler named UTF8Marshaler, which the runtime finds by this type-name string at call
        /// time; renaming or moving that class therefore breaks every string parameter in this
        /// region only when a call is made.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_InitSDKWithConfigFile([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string configFilePath); // DllImport-使用配置文件初始化SDK

        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_FinalizeSDK(); // DllImport-反初始化SDK    

        /// <summary>
        /// Releases the buffers that YH_GetMetaData, YH_GetOFDFileInfo,
        /// YH_ImagesToDoubleLayerOFDAndGetText, YH_GetFileText and YH_GetOcrText return. Each
        /// wrapper that receives such a buffer passes it here on every return path once the pointer
        /// has proved non-zero.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern void YH_DeleteMem(IntPtr data); // DllImport-删除转换代理对象

        /// <summary>
        /// Returns the handle stored in m_Agent; the agent type arrives as the int value of
        /// ConvertAgentType.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_InitAgent(int convertAgentType, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string baseUrl); // DllImport-创建转换代理对象

        /// <summary>
        /// Called by Dispose and by the finalizer with the current m_Agent, which may already be
        /// zero.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_FinalizeAgent(IntPtr convertAgent); // DllImport-释放转换代理对象

        /// <summary>
        /// metasStr and semanticsStr carry the strings that DataCodec.EncodeData produced from the
        /// caller's dictionaries, and the int result is checked against YH_CONVERT_STATUS_OK.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_OfficeToOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string semanticsStr); // DllImport-Office文件转换为OFD文件

        /// <summary>
        /// srcFilePathArr takes one string, the source paths joined with MULTI_FILE_PATH_SEPARATOR;
        /// it is not an array at the managed boundary.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_OfficeMultiToOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string semanticsStr); // DllImport-多Office文件转换为组合后的OFD文件

        /// <summary>
        /// Same call shape as YH_OfficeToOFD but without the semantics string.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_OfficeToPDF(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr); // DllImport-Office文件转换为PDF文件

        /// <summary>
        /// Receives the joined path string, like YH_OfficeMultiToOFD, and has no semantics
        /// argument.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_OfficeMultiToPDF(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr); // DllImport-多Office文件转换为组合后的PDF文件

        /// <summary>
        /// Returns a native buffer and writes its length through metaDataLen. GetMetaData reads the
        /// buffer as a string and must hand it back to YH_DeleteMem.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_GetMetaData(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        ref int metaDataLen); // DllImport-获取Office文件的元数据信息

        /// <summary>
        /// Same buffer contract as YH_GetMetaData: a pointer, a length set through the ref
        /// argument, and release through YH_DeleteMem.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_GetOFDFileInfo(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        ref int fileInfoLen); // DllImport-获取OFD文件的文件信息

        /// <summary>
        /// attachsStructArr is the pointer array from DataCodec.EncodeData(attachs), and
        /// attachCount is attachs.Count (0 when attachs is null). The runtime marshals the array
        /// itself; the memory each element points to stays owned by the wrapper, which frees it
        /// with FreeHGlobal.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToDoubleLayerOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        int attachCount,
                                                        IntPtr[] attachsStructArr,
                                                        int dpi); // DllImport-图片文件转化为OFD文件(版式文件为前层OFD文件)

        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToDoubleLayerOFDBySimpleImageInfo(IntPtr convertAgent, int imageInfoCount,
                                                        IntPtr imageInfos,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        int attachCount,
                                                        IntPtr[] attachsStructArr); // DllImport-图片文件转化为OFD文件(版式文件为前层OFD文件)

        /// <summary>
        /// Takes the same inputs as YH_ImagesToDoubleLayerOFD, but returns a text buffer with its
        /// length in textLen instead of a status, so the result is judged only by that buffer.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_ImagesToDoubleLayerOFDAndGetText(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        int attachCount,
                                                        IntPtr[] attachsStructArr,
                                                        int dpi,
                                                        ref int textLen); // DllImport-图片文件转化为OFD文件(版式文件为前层OFD文件, 且获取接口文本信息)

        /// <summary>
        /// PDF counterpart of YH_ImagesToDoubleLayerOFD, with the same joined-path and
        /// attachment-pointer arguments.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToDoubleLayerPDF(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string metasStr,
                                                        int attachCount,
                                                        IntPtr[] attachsStructArr,
                                                        int dpi); // DllImport-图片文件转化为PDF文件(版式文件为前层PDF文件)

        /// <summary>
        /// imageData points to an unmanaged copy of the caller's bytes, and imageDataLen carries
        /// the managed array length, because a bare pointer holds no size. printable and visible
        /// arrive as 1 or 0 from Convert.ToInt32(bool).
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr imageData,
                                                        int imageDataLen,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageType,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-OFD文件添加图片盖章

        /// <summary>
        /// The native side receives the stamp image as a file path, so no byte copy is allocated
        /// for this call.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToOFDByFilePath(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageType,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-OFD文件添加图片盖章

        /// <summary>
        /// Both the image description and the position are passed as unmanaged struct pointers;
        /// there are no printable or visible flags here.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToOFDByImageInfo(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr imageInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-OFD文件添加图片盖章

        /// <summary>
        /// PDF counterpart of YH_AddImageMarkToOFD, taking the same byte pointer, length and flag
        /// arguments.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToPDF(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr imageData,
                                                        int imageDataLen,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageType,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-PDF文件添加图片盖章

        /// <summary>
        /// PDF counterpart of YH_AddImageMarkToOFDByFilePath.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToPDFByFilePath(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string imageType,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-PDF文件添加图片盖章

        /// <summary>
        /// PDF counterpart of YH_AddImageMarkToOFDByImageInfo.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddImageMarkToPDFByImageInfo(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr imageInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-PDF文件添加图片盖章

        /// <summary>
        /// textInfoStruct and markPositionStruct are pointers from DataCodec.EncodeData, and the
        /// two flags are 0 or 1.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddTextMarkToOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr textInfoStruct,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-OFD文件添加文本盖章

        /// <summary>
        /// PDF counterpart of YH_AddTextMarkToOFD with the same argument layout.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddTextMarkToPDF(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr textInfoStruct,
                                                        IntPtr markPositionStruct,
                                                        int printable,
                                                        int visible); // DllImport-PDF文件添加文本盖章

        /// <summary>
        /// permissionsStr is the string that DataCodec.EncodeData writes from a Permissions object.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_AddPermissionToOFD(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string permissionsStr); // Dllimport-OFD文件添加权限信息

        /// <summary>
        /// imageInfoStructArr holds one pointer per encoded ImgInfo, and imageInfoCount is that
        /// array's length.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToOFDWithTextMark(IntPtr convertAgent, int imageInfoCount,
                                                        IntPtr[] imageInfoStructArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr textInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-图片文件转化为OFD文件(版式文件为文本文件)

        /// <summary>
        /// The source images arrive as one joined path string rather than as struct pointers.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToOFDWithTextMarkByFilePath(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr textInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-图片文件转化为OFD文件(版式文件为文本文件)

        /// <summary>
        /// Same layout as YH_ImagesToOFDWithTextMark, with an image-description pointer in place of
        /// the text one.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToOFDWithImageMark(IntPtr convertAgent, int imageInfoCount,
                                                        IntPtr[] imageInfoStructArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr markImageInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-图片文件转化为OFD文件(版式文件为图片盖章)

        /// <summary>
        /// Joined-path form of YH_ImagesToOFDWithImageMark.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern int YH_ImagesToOFDWithImageMarkByFilePath(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePathArr,
                                                        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string outFilePath,
                                                        IntPtr markImageInfoStruct,
                                                        IntPtr markPositionStruct); // DllImport-图片文件转化为OFD文件(版式文件为图片盖章)

        /// <summary>
        /// Returns a native text buffer and its length. GetFileText decodes the buffer into a
        /// dictionary and releases it with YH_DeleteMem.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_GetFileText(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        ref int textLen); // DllImport-获取文件的文本信息

        /// <summary>
        /// Same buffer contract as YH_GetFileText, used by GetOcrText.
        /// </summary>
        [DllImport("yh_convert_sdk.dll")]
        private static extern IntPtr YH_GetOcrText(IntPtr convertAgent, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "pelrefen.yh_sdk.UTF8Marshaler")] string srcFilePath,
                                                        ref int textLen); // DllImport-获取文件的OCR文本信息

        #endregion

        #region "构造(析构)函数"

        /// <summary>
        /// A call with a single string lands here, and a call with two strings lands on the
        /// config-file overload, because the second parameter here is the enum. For example, new
        /// ConvertAgent("u") uses this constructor with HTTP.
        /// </summary>
        public ConvertAgent(String baseUrl, ConvertAgentType convertAgentType = ConvertAgentType.HTTP)
        {
            // The SDK is initialized before the agent is requested from it.
            YH_InitSDK();
            // If the native call returns zero, the object still exists, but every public method
            // returns false from its first check.
            m_Agent = YH_InitAgent(Convert.ToInt32(convertAgentType), baseUrl);
        }

        /// <summary>
        /// Takes two strings: the configuration path first, then the base URL. Swapping them
        /// compiles, because both parameters are strings.
        /// </summary>
        public ConvertAgent(String configFilePath, String baseUrl, ConvertAgentType convertAgentType = ConvertAgentType.HTTP)
        {
            // Replaces YH_InitSDK for this construction path; the agent is still created right
            // afterwards in the same way.
            YH_InitSDKWithConfigFile(configFilePath);
            // Identical agent creation to the other constructor, so both paths leave m_Agent in
            // the same state.
            m_Agent = YH_InitAgent(Convert.ToInt32(convertAgentType), baseUrl);
        }

        /// <summary>
        /// Releases only the agent handle, when the garbage collector finalizes an object that was
        /// not disposed. The handle is passed even when it is zero.
        /// </summary>
        ~ConvertAgent()
        {
            YH_FinalizeAgent(m_Agent);
        }

        /// <summary>
        /// Releases the agent handle at once. The handle is then zero, so every public method
        /// returns false, and a second call passes zero.
        /// </summary>
        public void Dispose()
        {
            YH_FinalizeAgent(m_Agent);
            // Clearing the field is what makes later method calls fail their handle check instead
            // of reaching native code with a released handle.
            m_Agent = IntPtr.Zero;
            // Without this call the finalizer would still run later and make one more
            // YH_FinalizeAgent call with the cleared handle.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region "功能函数"

        /// <summary>
        /// Office文件转换为OFD文件
        /// </summary>
        /// <param name="srcFilePath">待转换的office文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <param name="semantics">OFD语义信息</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool OfficeToOFD(String srcFilePath, String outFilePath, Dictionary<String, String> metas = null, Dictionary<String, String> semantics = null)
        {
            // Only the handle and the two paths are checked. metas and semantics may be null and
            // are still passed to DataCodec.EncodeData, whose output string is what the native
            // call receives.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            // The ref string starts as String.Empty, so if EncodeData leaves it unchanged, an
            // empty string is sent rather than null.
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            String semanticsJsonStr = String.Empty;
            DataCodec.EncodeData(semantics, ref semanticsJsonStr);
            // The bool result carries no error detail; any non-zero native status becomes false.
            return (YH_OfficeToOFD(m_Agent, srcFilePath, outFilePath, metasJsonStr, semanticsJsonStr) == YH_CONVERT_STATUS_OK);
        }

        /// <summary>
        /// 多Office文件转换合并后的OFD文件
        /// </summary>
        /// <param name="srcFilePathList">待转换的office文件的路径列表</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <param name="semantics">OFD语义信息</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool OfficeToOFD(List<String> srcFilePathList, String outFilePath, Dictionary<String, String> metas = null, Dictionary<String, String> semantics = null)
        {
            // Only the list itself must be non-null and non-empty; its items are not checked.
            // String.Join writes a null item as an empty string, so ["a.docx", null] is sent as
            // "a.docx||".
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            String semanticsJsonStr = String.Empty;
            DataCodec.EncodeData(semantics, ref semanticsJsonStr);
            // For example, ["x.doc", "y.xls"] becomes "x.doc||y.xls", which is passed as one
            // string to YH_OfficeMultiToOFD.
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            return (YH_OfficeMultiToOFD(m_Agent, srcFilePathArr, outFilePath, metasJsonStr, semanticsJsonStr) == YH_CONVERT_STATUS_OK);
        }

        /// <summary>
        /// Office文件转换为PDF文件
        /// </summary>
        /// <param name="srcFilePath">待转换的office文件的路径</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool OfficeToPDF(String srcFilePath, String outFilePath, Dictionary<String, String> metas = null)
        {
            // Same checks as the single-file OFD overload, with no semantics to encode.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            // Success again means the native status equals YH_CONVERT_STATUS_OK and nothing else.
            return (YH_OfficeToPDF(m_Agent, srcFilePath, outFilePath, metasJsonStr) == YH_CONVERT_STATUS_OK);
        }

        /// <summary>
        /// 多Office文件转换合并后的PDF文件
        /// </summary>
        /// <param name="srcFilePathList">待转换的office文件路径列表</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool OfficeToPDF(List<String> srcFilePathList, String outFilePath, Dictionary<String, String> metas = null)
        {
            // An empty list is rejected before any encoding happens, so no native call is made for
            // it.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            // Items are joined in list order, so the order the caller gives is the only order the
            // native side can see.
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            return (YH_OfficeMultiToPDF(m_Agent, srcFilePathArr, outFilePath, metasJsonStr) == YH_CONVERT_STATUS_OK);
        }

        /// <summary>
        /// 获取Office文件的元数据信息
        /// </summary>
        /// <param name="srcFilePath">待获取元数据的Office文件的路径</param>
        /// <param name="metasList">输出的元数据列表</param>
        /// <returns>true-获取成功, false-获取失败</returns>
        public bool GetMetaData(String srcFilePath, ref List<Dictionary<String, String>> metasList)
        {
            // Only null is rejected; an empty path still reaches YH_GetMetaData. metasList is not
            // checked and is filled later by DecodeData.
            if (m_Agent == IntPtr.Zero || srcFilePath == null)
            {
                return false;
            }
            // Starts at zero so that if the native call does not write a length, the check below
            // treats the result as failure.
            int metaDataLen = 0;
            IntPtr metaDataPtr = YH_GetMetaData(m_Agent, srcFilePath, ref metaDataLen);
            // A zero pointer means nothing was allocated; a buffer with a zero length is freed.
            if (metaDataPtr == IntPtr.Zero || metaDataLen == 0)
            {
                if (metaDataPtr != IntPtr.Zero)
                {
                    YH_DeleteMem(metaDataPtr);
                }
                return false;
            }
            // The buffer is read by UTF8Marshaler alone. metaDataLen only serves the zero test
            // above and does not limit how much is read.
            UTF8Marshaler dataMarshaler = new UTF8Marshaler();
            String metaDataStr = (String)dataMarshaler.MarshalNativeToManaged(metaDataPtr);
            // A non-zero length can still decode to an empty string; that case also frees the
            // buffer and returns false.
            if (metaDataStr.Length == 0)
            {
                YH_DeleteMem(metaDataPtr);
                return false;
            }
            // metaDataStr is a managed System.String, so it stays valid after the native buffer is
            // released on the next line.
            DataCodec.DecodeData(metaDataStr, ref metasList);
            YH_DeleteMem(metaDataPtr);
            return true;
        }

        /// <summary>
        /// 获取OFD文件的文件信息
        /// </summary>
        /// <param name="srcFilePath">待获取文件信息的OFD文件的路径</param>
        /// <param name="fileInfo">输出的文件信息(页数、文件大小等)</param>
        /// <returns>true-获取成功, false-获取失败</returns>
        public bool GetOFDFileInfo(String srcFilePath, ref Dictionary<String, String> fileInfo)
        {
            if (m_Agent == IntPtr.Zero || srcFilePath == null)
            {
                return false;
            }
            int fileInfoLen = 0;
            // The pointer returned here belongs to the native library and is released only through
            // YH_DeleteMem, never through FreeHGlobal.
            IntPtr fileInfoPtr = YH_GetOFDFileInfo(m_Agent, srcFilePath, ref fileInfoLen);
            // A zero length counts as failure even when a pointer is returned; that buffer is freed.
            if (fileInfoPtr == IntPtr.Zero || fileInfoLen == 0)
            {
                if (fileInfoPtr != IntPtr.Zero)
                {
                    YH_DeleteMem(fileInfoPtr);
                }
                return false;
            }
            // Reads the native buffer into a managed string; fileInfoLen is not used to bound the
            // read.
            UTF8Marshaler infoMarshaler = new UTF8Marshaler();
            String fileInfoStr = (String)infoMarshaler.MarshalNativeToManaged(fileInfoPtr);
            // An empty decoded string is treated like a missing result: the buffer is freed and
            // false is returned.
            if (fileInfoStr.Length == 0)
            {
                YH_DeleteMem(fileInfoPtr);
                return false;
            }
            // The string is decoded into the caller's dictionary before the buffer is freed; since
            // the string is managed, freeing afterwards does not affect it.
            DataCodec.DecodeData(fileInfoStr, ref fileInfo);
            YH_DeleteMem(fileInfoPtr);
            return true;
        }

        /// <summary>
        /// 图片文件转化为OFD文件(版式文件为前层OFD文件)
        /// </summary>
        /// <param name="srcFilePathList">待转换的图片文件的文件路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件的文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <param name="attachs">附件列表</param>
        /// <param name="dpi">结果文档的分辨率</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToDoubleLayerOFD(List<String> srcFilePathList, String outFilePath, int dpi = 127, Dictionary<String, String> metas = null, List<AttachmentInfo> attachs = null)
        {
            // dpi is passed through unchecked; 127 is used when the caller gives none. metas and
            // attachs may both be null.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            // attachmentNum stays 0 for a null list, so the native side receives a count of 0
            // together with whatever array EncodeData returns.
            int attachmentNum = 0;
            if (attachs != null)
            {
                attachmentNum = attachs.Count;
            }
            // EncodeData is called even when attachs is null; the null test before freeing covers
            // a null result.
            IntPtr[] attachInfoArr = DataCodec.EncodeData(attachs);
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            // The status is stored first because the attachment memory must be released before
            // returning.
            bool isSucceed = (YH_ImagesToDoubleLayerOFD(m_Agent, srcFilePathArr, outFilePath, metasJsonStr, attachmentNum, attachInfoArr, dpi) == YH_CONVERT_STATUS_OK);
            if (attachInfoArr != null)
            {
                // Each attachment pointer is freed only after the native call has returned, so the
                // memory stays valid for the whole call.
                for (int i = 0; i < attachInfoArr.Length; ++i)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(attachInfoArr[i]);
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// 图片文件转化为OFD文件(版式文件为前层OFD文件, 且获取接口文本信息)
        /// </summary>
        /// <param name="srcFilePathList">待转换的图片文件的文件路径数组</param>
        /// <param name="outFilePath">输出到本地的OFD文件的文件路径</param>
        /// <param name="textDict">输出的文本信息(K-当前图片的序号, V-当前图片的文本内容)</param>
        /// <param name="dpi">结果文档的分辨率</param>
        /// <param name="metas">OFD元数据</param>
        /// <param name="attachs">附件列表</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToDoubleLayerOFD(List<String> srcFilePathList, String outFilePath, ref Dictionary<int, String> textDict, int dpi = 127, Dictionary<String, String> metas = null, List<AttachmentInfo> attachs = null)
        {
            // Same checks and encoding as the status-returning overload; this one receives a text
            // buffer instead of a status code.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            int attachmentNum = 0;
            if (attachs != null)
            {
                attachmentNum = attachs.Count;
            }
            IntPtr[] attachInfoArr = DataCodec.EncodeData(attachs);

            // Zero until the native call writes it, so an unwritten length counts as failure
            // below.
            int textLen = 0;
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            // Unlike the other image conversions, success here is judged from the returned buffer
            // and its length, not from a status code.
            IntPtr textPtr = YH_ImagesToDoubleLayerOFDAndGetText(m_Agent, srcFilePathArr, outFilePath, metasJsonStr, attachmentNum, attachInfoArr, dpi, ref textLen);

            // Attachments are freed before the result is inspected, so they are released on both
            // the failure and the success paths that follow.
            if (attachInfoArr != null)
            {
                for (int i = 0; i < attachInfoArr.Length; ++i)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(attachInfoArr[i]);
                }
            }
            // A zero pointer or zero length returns false. A buffer returned with a zero length is
            // still freed.
            if (textPtr == IntPtr.Zero || textLen == 0)
            {
                if (textPtr != IntPtr.Zero)
                {
                    YH_DeleteMem(textPtr);
                }
                return false;
            }

            // The text buffer is read as a string by UTF8Marshaler; textLen is used only for the
            // zero test above.
            UTF8Marshaler dataMarshaler = new UTF8Marshaler();
            String textStr = (String)dataMarshaler.MarshalNativeToManaged(textPtr);
            if (textStr.Length == 0)
            {
                YH_DeleteMem(textPtr);
                return false;
            }

            // Fills textDict from the decoded string; the native buffer is released right after,
            // while the managed string remains usable.
            DataCodec.DecodeData(textStr, ref textDict);
            YH_DeleteMem(textPtr);
            return true;
        }

        /// <summary>
        /// 图片文件转化为PDF文件(版式文件为前层PDF文件)
        /// </summary>
        /// <param name="srcFilePathList">待转换的图片文件的文件路径列表</param>
        /// <param name="outFilePath">输出到本地的PDF文件的文件路径</param>
        /// <param name="metas">OFD元数据</param>
        /// <param name="attachs">附件列表</param>
        /// <param name="dpi">结果文档的分辨率</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToDoubleLayerPDF(List<String> srcFilePathList, String outFilePath, int dpi = 127, Dictionary<String, String> metas = null, List<AttachmentInfo> attachs = null)
        {
            // PDF version of the status-returning image conversion, with the same validation,
            // defaults and attachment handling.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0 || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            String metasJsonStr = String.Empty;
            DataCodec.EncodeData(metas, ref metasJsonStr);
            int attachmentNum = 0;
            if (attachs != null)
            {
                attachmentNum = attachs.Count;
            }
            // Pointers from this call are freed one by one with FreeHGlobal after the native call
            // returns.
            IntPtr[] attachInfoArr = DataCodec.EncodeData(attachs);
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            // Success is the native status equal to YH_CONVERT_STATUS_OK; the attachments are
            // freed before that result is returned.
            bool isSucceed = (YH_ImagesToDoubleLayerPDF(m_Agent, srcFilePathArr, outFilePath, metasJsonStr, attachmentNum, attachInfoArr, dpi) == YH_CONVERT_STATUS_OK);
            if (attachInfoArr != null)
            {
                for (int i = 0; i < attachInfoArr.Length; ++i)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(attachInfoArr[i]);
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// OFD文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的OFD文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageData">印章图片文件二进制格式</param>
        /// <param name="imageType">图片文件类型(取值: "jpg"/"bmp"/"png")</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToOFD(String srcFilePath, String outFilePath, Byte[] imageData, String imageType, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // imageData must be non-null, but an empty array is not rejected here; imageType must
            // be non-empty and markPosition non-null.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageData == null || imageType == null || imageType.Length == 0 || markPosition == null)
            {
                return false;
            }
            // The bytes are copied to unmanaged memory that this method later frees with
            // FreeHGlobal.
            IntPtr imageDataPtr = DataCodec.EncodeData(imageData);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            // If either encoding yields a zero pointer, false is returned without calling the
            // native function.
            if (imageDataPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // imageData.Length supplies the byte count for the pointer; Convert.ToInt32 maps true
            // to 1 and false to 0 for both flags.
            bool isSucceed = (YH_AddImageMarkToOFD(m_Agent, srcFilePath, outFilePath,
                imageDataPtr, imageData.Length, imageType, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            // Both unmanaged blocks are freed only after the native call has returned.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageDataPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// OFD文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的OFD文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageFilePath">印章图片文件在本地的路径</param>
        /// <param name="imageType">图片文件类型(取值: "jpg"/"bmp"/"png")</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToOFD(String srcFilePath, String outFilePath, String imageFilePath, String imageType, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // imageFilePath is checked only for null, so an empty path reaches the native call.
            // imageType must still be non-empty.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageFilePath == null || imageType == null || imageType.Length == 0 || markPosition == null)
            {
                return false;
            }
            // Only the position needs unmanaged memory here, because the image is sent as a path.
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The flags become 1 or 0 exactly as in the byte-array overload.
            bool isSucceed = (YH_AddImageMarkToOFDByFilePath(m_Agent, srcFilePath, outFilePath,
                imageFilePath, imageType, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            // Freed after the call on the success and failure paths alike, because both use the
            // same return.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// OFD文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的OFD文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageInfo">印章图片信息</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToOFD(String srcFilePath, String outFilePath, ImageInfo imageInfo, MarkPosition markPosition)
        {
            // Both imageInfo and markPosition must be non-null; this overload has no printable or
            // visible arguments.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageInfo == null || markPosition == null)
            {
                return false;
            }
            // Each object is encoded into its own unmanaged block, which is freed below after the
            // native call.
            IntPtr imageInfoPtr = DataCodec.EncodeData(imageInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (imageInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The native function receives two struct pointers and reports a status, which is
            // compared with YH_CONVERT_STATUS_OK.
            bool isSucceed = (YH_AddImageMarkToOFDByImageInfo(m_Agent, srcFilePath, outFilePath,
                imageInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// PDF文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的PDF文件的路径</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="imageData">印章图片文件二进制格式</param>
        /// <param name="imageType">图片文件类型(取值: "jpg"/"bmp"/"png")</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToPDF(String srcFilePath, String outFilePath, Byte[] imageData, String imageType, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // Here imageType is checked only for null, so an empty string reaches
            // YH_AddImageMarkToPDF; the OFD byte overload rejects it.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageData == null || imageType == null || markPosition == null)
            {
                return false;
            }
            // Same encoding as the OFD byte overload: an unmanaged copy of the bytes and a
            // position struct.
            IntPtr imageDataPtr = DataCodec.EncodeData(imageData);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (imageDataPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // imageData.Length is read from the managed array again, since the unmanaged pointer
            // carries no size.
            bool isSucceed = (YH_AddImageMarkToPDF(m_Agent, srcFilePath, outFilePath,
                imageDataPtr, imageData.Length, imageType, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageDataPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// PDF文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的PDF文件的路径</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="imageFilePath">印章图片文件在本地的路径</param>
        /// <param name="imageType">图片文件类型(取值: "jpg"/"bmp"/"png")</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToPDF(String srcFilePath, String outFilePath, String imageFilePath, String imageType, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // Same checks as the OFD path overload: an empty imageFilePath passes, an empty
            // imageType does not.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageFilePath == null || imageType == null || imageType.Length == 0 || markPosition == null)
            {
                return false;
            }
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The file path is marshaled as a string, so no image bytes are copied in managed
            // code.
            bool isSucceed = (YH_AddImageMarkToPDFByFilePath(m_Agent, srcFilePath, outFilePath,
                imageFilePath, imageType, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// PDF文件通过图片添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的PDF文件的路径</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="imageInfo">印章图片信息</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddImageMarkToPDF(String srcFilePath, String outFilePath, ImageInfo imageInfo, MarkPosition markPosition)
        {
            // Same checks as the OFD struct overload; the only difference in the call is the PDF
            // export.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageInfo == null || markPosition == null)
            {
                return false;
            }
            // Both blocks are released with FreeHGlobal once the native call returns.
            IntPtr imageInfoPtr = DataCodec.EncodeData(imageInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (imageInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            bool isSucceed = (YH_AddImageMarkToPDFByImageInfo(m_Agent, srcFilePath, outFilePath,
                imageInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// OFD文件通过文本添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的OFD文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="textInfo">印章文本信息</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddTextMarkToOFD(String srcFilePath, String outFilePath, TextInfo textInfo, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // textInfo and markPosition are required. The flags default to true, which is sent as
            // 1.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || textInfo == null || markPosition == null)
            {
                return false;
            }
            // The text description and the position each become one unmanaged block owned by this
            // method.
            IntPtr textInfoPtr = DataCodec.EncodeData(textInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (textInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // Both pointers stay valid until after this call, since they are freed only on the
            // following lines.
            bool isSucceed = (YH_AddTextMarkToOFD(m_Agent, srcFilePath, outFilePath,
                textInfoPtr, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(textInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// PDF文件通过文本添加印章
        /// </summary>
        /// <param name="srcFilePath">待添加印章的PDF文件的路径</param>
        /// <param name="outFilePath">输出到本地的PDF文件路径</param>
        /// <param name="textInfo">印章文本信息</param>
        /// <param name="markPosition">印章位置信息</param>
        /// <param name="printable">是否可打印</param>
        /// <param name="visible">是否可视</param>
        /// <returns>true-添加印章成功, false-添加印章失败</returns>
        public bool AddTextMarkToPDF(String srcFilePath, String outFilePath, TextInfo textInfo, MarkPosition markPosition, bool printable = true, bool visible = true)
        {
            // Same validation as AddTextMarkToOFD; only the native export differs.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || textInfo == null || markPosition == null)
            {
                return false;
            }
            IntPtr textInfoPtr = DataCodec.EncodeData(textInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (textInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The status is kept in isSucceed so that the two unmanaged blocks can be freed before
            // returning.
            bool isSucceed = (YH_AddTextMarkToPDF(m_Agent, srcFilePath, outFilePath,
                textInfoPtr, markPositionPtr, Convert.ToInt32(printable), Convert.ToInt32(visible)) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(textInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// OFD文件进行权限设置
        /// </summary>
        /// <param name="srcFilePath">待通过权限设置的OFD文件的路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="permissions">权限信息</param>
        /// <returns>true-设置成功, false-设置失败</returns>
        public bool AddPermissionToOFD(String srcFilePath, String outFilePath, Permissions permissions)
        {
            // Only the handle and the two paths are checked; permissions goes straight to
            // DataCodec.EncodeData, and its output string is what gets sent.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0)
            {
                return false;
            }
            // Starts empty, so an encoder that writes nothing results in an empty permissions
            // string being sent.
            String permissionsStr = String.Empty;
            DataCodec.EncodeData(permissions, ref permissionsStr);
            return (YH_AddPermissionToOFD(m_Agent, srcFilePath, outFilePath, permissionsStr) == YH_CONVERT_STATUS_OK);
        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为文本文件)
        /// </summary>
        /// <param name="srcFilePath">待转换的图片文件路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="textInfo">文本信息</param>
        /// <param name="markPosition">印章位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(String srcFilePath, String outFilePath, TextInfo textInfo, MarkPosition markPosition)
        {
            // The handle is not checked here; the list overload that this method delegates to
            // checks it. markPosition must be non-null despite the parameter description.
            if (srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0 || textInfo == null || markPosition == null)
            {
                return false;
            }
            // Wrapping the path in a one-item list means the joined string is just the path, with
            // no separator.
            List<String> srcFilePathList = new List<String>();
            srcFilePathList.Add(srcFilePath);
            return ImagesToOFD(srcFilePathList, outFilePath, textInfo, markPosition);
        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为文本文件)
        /// </summary>
        /// <param name="srcFilePathList">待转换的图片文件路径列表</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="textInfo">文本信息</param>
        /// <param name="markPosition">印章位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(List<String> srcFilePathList, String outFilePath, TextInfo textInfo, MarkPosition markPosition)
        {
            // Every argument is required, including markPosition; a null value returns false
            // before anything is allocated.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0
                || outFilePath == null || outFilePath.Length == 0 || textInfo == null || markPosition == null)
            {
                return false;
            }
            // Both blocks are freed after YH_ImagesToOFDWithTextMarkByFilePath returns.
            IntPtr textInfoPtr = DataCodec.EncodeData(textInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (textInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // For example, ["p1.jpg", "p2.jpg"] is sent as "p1.jpg||p2.jpg".
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            bool isSucceed = (YH_ImagesToOFDWithTextMarkByFilePath(m_Agent, srcFilePathArr, outFilePath, textInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(textInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;

        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为文本文件)
        /// </summary>
        /// <param name="srcImgInfoList">待转换的图片文件的二进制数据列表</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="textInfo">文本信息</param>
        /// <param name="markPosition">印章位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(List<ImgInfo> srcImgInfoList, String outFilePath, TextInfo textInfo, MarkPosition markPosition)
        {
            // Takes image data objects instead of paths; the list must be non-empty, and the text
            // and position objects must be non-null.
            if (m_Agent == IntPtr.Zero || srcImgInfoList == null || srcImgInfoList.Count == 0
                || outFilePath == null || outFilePath.Length == 0 || textInfo == null || markPosition == null)
            {
                return false;
            }
            // One unmanaged pointer is produced per encoded image, and this method frees them all
            // after the call.
            IntPtr[] imgInfoArr = DataCodec.EncodeData(srcImgInfoList);
            // A null or empty result from the encoder stops the method before the text and
            // position blocks are allocated.
            if (imgInfoArr == null || imgInfoArr.Length == 0)
            {
                return false;
            }
            IntPtr textInfoPtr = DataCodec.EncodeData(textInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (textInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The count sent is imgInfoArr.Length, the number of encoded pointers, rather than
            // srcImgInfoList.Count.
            bool isSucceed = (YH_ImagesToOFDWithTextMark(m_Agent, imgInfoArr.Length, imgInfoArr, outFilePath, textInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(textInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            if (imgInfoArr != null)
            {
                // Each image block is released individually, after the text and position blocks
                // have been freed.
                for (int i = 0; i < imgInfoArr.Length; ++i)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(imgInfoArr[i]);
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为图片盖章)
        /// </summary>
        /// <param name="srcFilePath">待转换的图片文件路径</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageInfo">印章(在结果文档中不可见)图片信息</param>
        /// <param name="markPosition">版式页面(在结果文档中可见)位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(String srcFilePath, String outFilePath, ImageInfo imageInfo, MarkPosition markPosition)
        {
            // The handle is left to the list overload to check; this method only checks its own
            // arguments before building the one-item list.
            if (srcFilePath == null || srcFilePath.Length == 0
                || outFilePath == null || outFilePath.Length == 0
                || imageInfo == null || markPosition == null)
            {
                return false;
            }
            // The single path becomes a one-item list, so its joined string equals the path
            // itself.
            List<String> srcFilePathList = new List<String>();
            srcFilePathList.Add(srcFilePath);
            return ImagesToOFD(srcFilePathList, outFilePath, imageInfo, markPosition);
        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为图片盖章)
        /// </summary>
        /// <param name="srcFilePathList">待转换的图片文件路径列表</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageInfo">印章(在结果文档中不可见)图片信息</param>
        /// <param name="markPosition">版式页面(在结果文档中可见)位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(List<String> srcFilePathList, String outFilePath, ImageInfo imageInfo, MarkPosition markPosition)
        {
            // markPosition is required here just as imageInfo is; a null value for either returns
            // false.
            if (m_Agent == IntPtr.Zero || srcFilePathList == null || srcFilePathList.Count == 0
                || outFilePath == null || outFilePath.Length == 0 || imageInfo == null || markPosition == null)
            {
                return false;
            }
            // Both encoded blocks are owned by this method and released after the native call.
            IntPtr imageInfoPtr = DataCodec.EncodeData(imageInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (imageInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            String srcFilePathArr = String.Join(MULTI_FILE_PATH_SEPARATOR, srcFilePathList);
            // The images go as one joined path string, and the stamp image and its position go as
            // struct pointers.
            bool isSucceed = (YH_ImagesToOFDWithImageMarkByFilePath(m_Agent, srcFilePathArr, outFilePath, imageInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            return isSucceed;
        }

        /// <summary>
        /// 图片文件转换为OFD文件(版式文件为图片盖章)
        /// </summary>
        /// <param name="srcImgInfoList">待转换的图片文件的二进制数据列表</param>
        /// <param name="outFilePath">输出到本地的OFD文件路径</param>
        /// <param name="imageInfo">印章(在结果文档中不可见)图片信息</param>
        /// <param name="markPosition">版式页面(在结果文档中可见)位置信息(设置为NULL时不做盖章)</param>
        /// <returns>true-转换成功, false-转换失败</returns>
        public bool ImagesToOFD(List<ImgInfo> srcImgInfoList, String outFilePath, ImageInfo imageInfo, MarkPosition markPosition)
        {
            // Same required arguments as the text-mark ImgInfo overload, with imageInfo in place
            // of textInfo.
            if (m_Agent == IntPtr.Zero || srcImgInfoList == null || srcImgInfoList.Count == 0
                || outFilePath == null || outFilePath.Length == 0 || imageInfo == null || markPosition == null)
            {
                return false;
            }
            // Encoded before the stamp and position, so an empty encoding returns false with
            // nothing else allocated.
            IntPtr[] imgInfoArr = DataCodec.EncodeData(srcImgInfoList);
            if (imgInfoArr == null || imgInfoArr.Length == 0)
            {
                return false;
            }
            IntPtr imageInfoPtr = DataCodec.EncodeData(imageInfo);
            IntPtr markPositionPtr = DataCodec.EncodeData(markPosition);
            if (imageInfoPtr == IntPtr.Zero || markPositionPtr == IntPtr.Zero)
            {
                return false;
            }
            // The native side receives the array length as the image count together with the
            // pointer array.
            bool isSucceed = (YH_ImagesToOFDWithImageMark(m_Agent, imgInfoArr.Length, imgInfoArr, outFilePath, imageInfoPtr, markPositionPtr) == YH_CONVERT_STATUS_OK);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageInfoPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(markPositionPtr);
            // The image blocks are freed one by one after the stamp and position blocks.
            if (imgInfoArr != null)
            {
                for (int i = 0; i < imgInfoArr.Length; ++i)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(imgInfoArr[i]);
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// 获取文件的文本信息
        /// </summary>
        /// <param name="srcFilePath">待获取文件的路径</param>
        /// <param name="textDict">输出的文本信息(K-当前图片的序号, V-当前图片的文本内容)</param>
        /// <returns>true-成功, false-失败</returns>
        public bool GetFileText(String srcFilePath, ref Dictionary<int, String> textDict)
        {
            // Unlike GetMetaData, an empty path is rejected, and textDict must already be
            // non-null.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0 || textDict == null)
            {
                return false;
            }

            // Zero until the native call writes it; if it stays zero, the check below returns
            // false.
            int textLen = 0;
            // The returned buffer must be handed back to YH_DeleteMem on every path below once it
            // proves non-zero.
            IntPtr textPtr = YH_GetFileText(m_Agent, srcFilePath, ref textLen);
            // A zero pointer means no native buffer; a buffer with a zero length is still freed.
            if (textPtr == IntPtr.Zero || textLen == 0)
            {
                if (textPtr != IntPtr.Zero)
                {
                    YH_DeleteMem(textPtr);
                }
                return false;
            }

            // Reads the buffer into a managed string; textLen is not used to limit the read.
            UTF8Marshaler dataMarshaler = new UTF8Marshaler();
            String textStr = (String)dataMarshaler.MarshalNativeToManaged(textPtr);
            if (textStr.Length == 0)
            {
                YH_DeleteMem(textPtr);
                return false;
            }

            // Decodes into the caller's dictionary, then frees the native buffer; the managed
            // string is unaffected by the free.
            DataCodec.DecodeData(textStr, ref textDict);
            YH_DeleteMem(textPtr);
            return true;
        }

        /// <summary>
        /// 获取文件的OCR文本信息
        /// </summary>
        /// <param name="srcFilePath">待获取文件的路径</param>
        /// <param name="textDict">输出的文本信息(K-当前图片的序号, V-当前图片的文本内容)</param>
        /// <returns>true-成功, false-失败</returns>
        public bool GetOcrText(String srcFilePath, ref Dictionary<int, String> textDict)
        {
            // Same preconditions as GetFileText: a non-empty path and a non-null textDict.
            if (m_Agent == IntPtr.Zero || srcFilePath == null || srcFilePath.Length == 0 || textDict == null)
            {
                return false;
            }

            int textLen = 0;
            // Uses the OCR export; everything after this point handles the buffer the same way
            // GetFileText does.
            IntPtr textPtr = YH_GetOcrText(m_Agent, srcFilePath, ref textLen);
            // A zero pointer needs no release, while a non-zero pointer with a zero length is
            // freed before returning false.
            if (textPtr == IntPtr.Zero || textLen == 0)
            {
                if (textPtr != IntPtr.Zero)
                {
                    YH_DeleteMem(textPtr);
                }
                return false;
            }

            // The string is read by the custom marshaler without using textLen as a bound.
            UTF8Marshaler dataMarshaler = new UTF8Marshaler();
            String textStr = (String)dataMarshaler.MarshalNativeToManaged(textPtr);
            if (textStr.Length == 0)
            {
                YH_DeleteMem(textPtr);
                return false;
            }

            // textDict is filled before the buffer is released, and the method returns true only
            // on this path.
            DataCodec.DecodeData(textStr, ref textDict);
            YH_DeleteMem(textPtr);
            return true;
        }

        #endregion
    }
}
