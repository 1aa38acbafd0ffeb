using System;
using System.Runtime.InteropServices;

namespace pelrefen.yh_sdk
{
    /// <summary>
    /// 印章(或版式页面)位置信息. Sequential, so DataCodec copies it to native code as it is.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MarkPosition
    {
        public int PageIndex; // 页码(从0开始)
        public double X; // 横坐标
        public double Y; // 纵坐标
        public double Width; // 宽度
        public double Height; // 高度
    }

    /// <summary>
    /// 文本信息
    /// </summary>
    public class TextInfo
    {
        public String Text; // 文本内容
        public String FontName; // 字体名称
        public double FontSize; // 字体大小
    }

    /// <summary>
    /// 印章图片信息. The ImageInfo calls have no printable or visible arguments; the flags travel
    /// here.
    /// </summary>
    public class ImageInfo
    {
        public Byte[] ImageData; // 印章图片文件二进制格式
        public String ImageType; // 图片文件类型(取值: "jpg"/"bmp"/"png")
        public bool Printable = true; // 是否可打印
        public bool Visible = true; // 是否可视
    }

    /// <summary>
    /// 待转换的图片文件的二进制数据
    /// </summary>
    public class ImgInfo
    {
        public Byte[] ImageData; // 图片文件二进制格式
        public String ImageType; // 图片文件类型(取值: "jpg"/"bmp"/"png")
    }

    /// <summary>
    /// 附件信息
    /// </summary>
    public class AttachmentInfo
    {
        public String Name; // 附件名称
        public String FilePath; // 附件文件在本地的路径
    }

    /// <summary>
    /// OFD权限信息. Sent to native code as JSON; every permission is granted unless set otherwise.
    /// </summary>
    public class Permissions
    {
        public bool Edit = true; // 是否可编辑
        public bool Annotate = true; // 是否可添加注释
        public bool Export = true; // 是否可导出
        public bool Signature = true; // 是否可签章
        public bool Watermark = true; // 是否可添加水印
        public bool PrintScreen = true; // 是否可截屏
        public bool Printable = true; // 是否可打印
        public int Copies = -1; // 可打印份数(-1为不限)
        public DateTime? StartDate; // 有效期起始时间(为NULL时不限)
        public DateTime? EndDate; // 有效期结束时间(为NULL时不限)
    }
}
