/*
 * Exercises each ConvertAgent operation end to end on small text files written into a temporary
 * directory. xUnit builds one instance per test, so each test gets its own directory, and Dispose
 * deletes it. Most assertions compare the whole output file text, so the expected strings pin page
 * order, metadata JSON, dpi, attachments, mark fields and permission JSON at once. The shared
 * m_Position and m_TextInfo are paired with POSITION and TEXT, the text every mark line is
 * expected to contain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace pelrefen.yh_sdk.Tests
{
    /// <summary>
    /// Each job of ConvertAgent through the SDK's stand-in (stubs/yh_convert_sdk.c), which records in
    /// its output documents what it was handed.
    /// </summary>
    public class ConvertAgentTests : IDisposable
    {
        /// <summary>
        /// Created per instance, so parallel or sequential tests never see each other's outputs;
        /// Dispose removes it recursively.
        /// </summary>
        private readonly String m_Dir = Directory.CreateTempSubdirectory("yh_sdk_").FullName;
        /// <summary>
        /// Shared by the tests that expect success; the refusal test builds its own agents instead.
        /// </summary>
        private readonly ConvertAgent m_Agent = new ConvertAgent("http://localhost:1", ConvertAgent.ConvertAgentType.MQ);
        /// <summary>
        /// Must stay in step with POSITION: X 10.5 is expected as x=10.5 and Y 20 as y=20, with no
        /// trailing zeros.
        /// </summary>
        private readonly MarkPosition m_Position = new MarkPosition { PageIndex = 1, X = 10.5, Y = 20, Width = 30, Height = 40 };
        private readonly TextInfo m_TextInfo = new TextInfo { Text = "机密 draft", FontName = "宋体", FontSize = 9.5 };
        private const String POSITION = "page=1 x=10.5 y=20 width=30 height=40";
        /// <summary>
        /// The quotes around text and font in the expected line show that spaces and non-ASCII text
        /// must pass through unchanged.
        /// </summary>
        private const String TEXT = "text=\"机密 draft\" font=\"宋体\" size=9.5";

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private String Write(String name, String content)
        {
            String path = Path.Combine(m_Dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Only builds a path and creates nothing, so tests can assert afterwards that a failed
        /// call never wrote the file.
        /// </summary>
        private String Out(String name)
        {
            return Path.Combine(m_Dir, name);
        }

        private String Read(String name)
        {
            return File.ReadAllText(Out(name));
        }

        /// <summary>
        /// A two-page OFD (or PDF) stand-in document made from two text sources.
        /// </summary>
        private String TwoPageDocument(String format)
        {
            // The first source has two lines, but GetFileTextReadsEachPage expects page 0 to read
            // just "Alpha", so only a source's first line is expected to become its page text.
            List<String> srcList = new List<String> { Write("a.docx", "Alpha\nrest"), Write("b.docx", "Beta") };
            String outPath = Out("two." + format.ToLower());
            // The output extension is the lowercased format, so "OFD" yields two.ofd and anything
            // else goes through OfficeToPDF.
            Assert.True(format == "OFD" ? m_Agent.OfficeToOFD(srcList, outPath) : m_Agent.OfficeToPDF(srcList, outPath));
            return outPath;
        }

        [Fact]
        public void BothConstructorsOpenAWorkingAgent()
        {
            String src = Write("a.docx", "Alpha");
            // The first agent uses only a base URL; the second also takes a configuration file and
            // a type, and both must convert.
            Assert.True(new ConvertAgent("http://localhost:1").OfficeToOFD(src, Out("1.ofd")));
            Assert.True(new ConvertAgent(Write("sdk.conf", "x"), "http://localhost:1", ConvertAgent.ConvertAgentType.MQ).OfficeToOFD(src, Out("2.ofd")));
        }

        [Fact]
        public void OfficeToOFDMergesInListOrderWithMetasAndSemantics()
        {
            // Beta is listed before Alpha, so the expected page order proves the merge follows
            // list order rather than file name order.
            List<String> srcList = new List<String> { Write("b.docx", "Beta"), Write("a.docx", "Alpha") };
            Assert.True(m_Agent.OfficeToOFD(srcList, Out("m.ofd"), new Dictionary<String, String> { { "title", "标题" } },
                new Dictionary<String, String> { { "kind", "公文" } }));
            // Metas and semantics are expected as compact JSON with non-ASCII text left unescaped,
            // each on its own line after the pages.
            Assert.Equal("OFD stand-in document\npage: Beta\npage: Alpha\nmetas: {\"title\":\"标题\"}\nsemantics: {\"kind\":\"公文\"}\n", Read("m.ofd"));
            // The single-path overload without metas is expected to write no metas or semantics
            // lines at all.
            Assert.True(m_Agent.OfficeToOFD(srcList[1], Out("s.ofd")));
            Assert.Equal("OFD stand-in document\npage: Alpha\n", Read("s.ofd"));
        }

        [Fact]
        public void OfficeToPDFMergesInListOrderWithMetas()
        {
            List<String> srcList = new List<String> { Write("b.docx", "Beta"), Write("a.docx", "Alpha") };
            Assert.True(m_Agent.OfficeToPDF(srcList, Out("m.pdf"), new Dictionary<String, String> { { "author", "张三" } }));
            Assert.Equal("PDF stand-in document\npage: Beta\npage: Alpha\nmetas: {\"author\":\"张三\"}\n", Read("m.pdf"));
            Assert.True(m_Agent.OfficeToPDF(srcList[0], Out("s.pdf")));
            Assert.Equal("PDF stand-in document\npage: Beta\n", Read("s.pdf"));
        }

        [Fact]
        public void GetMetaDataReturnsTheFileAndItsMetasThroughUtf8AndJson()
        {
            // A non-ASCII file name and a quote inside a value check that paths and JSON survive
            // the UTF-8 round trip.
            Assert.True(m_Agent.OfficeToOFD(Write("报告.docx", "x"), Out("报告.ofd"), new Dictionary<String, String> { { "标题", "年度\"报告\"" } }));
            List<Dictionary<String, String>> metasList = null;
            Assert.True(m_Agent.GetMetaData(Out("报告.ofd"), ref metasList));
            // metasList starts null and is expected to hold two entries: the file's own info
            // first, then the metas written at conversion.
            Assert.Equal(2, metasList.Count);
            Assert.Equal("报告.ofd", metasList[0]["FileName"]);
            // FileSize is compared with the real length of the written file, formatted as a
            // decimal string.
            Assert.Equal(new FileInfo(Out("报告.ofd")).Length.ToString(), metasList[0]["FileSize"]);
            Assert.Equal("年度\"报告\"", metasList[1]["标题"]);
        }

        [Fact]
        public void GetOFDFileInfoCountsTheConvertedPages()
        {
            String ofdPath = TwoPageDocument("OFD");
            Dictionary<String, String> fileInfo = new Dictionary<String, String>();
            Assert.True(m_Agent.GetOFDFileInfo(ofdPath, ref fileInfo));
            // The two sources of TwoPageDocument are expected to count as two pages.
            Assert.Equal("2", fileInfo["PageCount"]);
            Assert.Equal(new FileInfo(ofdPath).Length.ToString(), fileInfo["FileSize"]);
        }

        [Fact]
        public void ImagesToDoubleLayerOFDRecordsDpiMetasAndAttachments()
        {
            List<String> srcList = new List<String> { Write("1.png", "发票一"), Write("2.png", "Invoice 2") };
            List<AttachmentInfo> attachs = new List<AttachmentInfo> { new AttachmentInfo { Name = "附件", FilePath = Write("att.xml", "12345") } };
            // bytes=5 in the expected attachment line is the length of "12345" read from the
            // attachment file.
            Assert.True(m_Agent.ImagesToDoubleLayerOFD(srcList, Out("d.ofd"), 300, new Dictionary<String, String> { { "t", "v" } }, attachs));
            Assert.Equal("OFD stand-in document\npage: 发票一\npage: Invoice 2\nmetas: {\"t\":\"v\"}\ndpi: 300\n"
                + "attachment: name=\"附件\" path=\"" + attachs[0].FilePath + "\" bytes=5\n", Read("d.ofd"));
        }

        [Fact]
        public void ImagesToDoubleLayerOFDReturnsEachImagesText()
        {
            List<String> srcList = new List<String> { Write("1.png", "发票一"), Write("2.png", "Invoice 2") };
            Dictionary<int, String> textDict = new Dictionary<int, String>();
            Assert.True(m_Agent.ImagesToDoubleLayerOFD(srcList, Out("d.ofd"), ref textDict));
            // Text keys follow list position, 0 and 1, not file names.
            Assert.Equal(new Dictionary<int, String> { { 0, "发票一" }, { 1, "Invoice 2" } }, textDict);
            // This overload takes no dpi, and its output is expected to record 127.
            Assert.Contains("dpi: 127\n", Read("d.ofd"));
        }

        [Fact]
        public void ImagesToDoubleLayerPDFWritesAPDF()
        {
            List<String> srcList = new List<String> { Write("1.png", "One") };
            Assert.True(m_Agent.ImagesToDoubleLayerPDF(srcList, Out("d.pdf"), 96));
            Assert.Equal("PDF stand-in document\npage: One\ndpi: 96\n", Read("d.pdf"));
        }

        [Fact]
        public void AddImageMarkToOFDFromBytesFileAndImageInfo()
        {
            String ofdPath = TwoPageDocument("OFD");
            // Each output feeds the next call, so 3.ofd holds all three mark lines in call order;
            // the byte overload here passes printable false, visible true.
            Assert.True(m_Agent.AddImageMarkToOFD(ofdPath, Out("1.ofd"), new Byte[7], "png", m_Position, false, true));
            // The file overload takes no flags and is expected to record both as 1; bytes=3 is the
            // length of "abc".
            Assert.True(m_Agent.AddImageMarkToOFD(Out("1.ofd"), Out("2.ofd"), Write("seal.bmp", "abc"), "bmp", m_Position));
            // ImageInfo carries its own flags, so Visible = false shows up as visible=0.
            ImageInfo imageInfo = new ImageInfo { ImageData = new Byte[4], ImageType = "jpg", Printable = true, Visible = false };
            Assert.True(m_Agent.AddImageMarkToOFD(Out("2.ofd"), Out("3.ofd"), imageInfo, m_Position));
            // The marked file is expected to be the original text with only mark lines appended.
            Assert.Equal(File.ReadAllText(ofdPath)
                + "mark: " + POSITION + " image=png bytes=7 printable=0 visible=1\n"
                + "mark: " + POSITION + " image=bmp bytes=3 printable=1 visible=1\n"
                + "mark: " + POSITION + " image=jpg bytes=4 printable=1 visible=0\n", Read("3.ofd"));
        }

        [Fact]
        public void AddImageMarkToPDFFromBytesFileAndImageInfo()
        {
            String pdfPath = TwoPageDocument("PDF");
            // The flags are reversed from the OFD test so that a swapped printable and visible
            // argument would fail.
            Assert.True(m_Agent.AddImageMarkToPDF(pdfPath, Out("1.pdf"), new Byte[2], "png", m_Position, true, false));
            Assert.True(m_Agent.AddImageMarkToPDF(Out("1.pdf"), Out("2.pdf"), Write("seal.jpg", "abcdef"), "jpg", m_Position));
            // Visible keeps its default of true, so visible=1 is expected.
            ImageInfo imageInfo = new ImageInfo { ImageData = new Byte[9], ImageType = "bmp", Printable = false };
            Assert.True(m_Agent.AddImageMarkToPDF(Out("2.pdf"), Out("3.pdf"), imageInfo, m_Position));
            Assert.Equal(File.ReadAllText(pdfPath)
                + "mark: " + POSITION + " image=png bytes=2 printable=1 visible=0\n"
                + "mark: " + POSITION + " image=jpg bytes=6 printable=1 visible=1\n"
                + "mark: " + POSITION + " image=bmp bytes=9 printable=0 visible=1\n", Read("3.pdf"));
        }

        [Fact]
        public void AddTextMarkToOFDRecordsEveryField()
        {
            String ofdPath = TwoPageDocument("OFD");
            // Explicit false, false must appear as printable=0 visible=0.
            Assert.True(m_Agent.AddTextMarkToOFD(ofdPath, Out("t.ofd"), m_TextInfo, m_Position, false, false));
            Assert.Equal(File.ReadAllText(ofdPath) + "mark: " + POSITION + " " + TEXT + " printable=0 visible=0\n", Read("t.ofd"));
        }

        [Fact]
        public void AddTextMarkToPDFRecordsEveryField()
        {
            String pdfPath = TwoPageDocument("PDF");
            // With the flags omitted, both are expected as 1.
            Assert.True(m_Agent.AddTextMarkToPDF(pdfPath, Out("t.pdf"), m_TextInfo, m_Position));
            Assert.Equal(File.ReadAllText(pdfPath) + "mark: " + POSITION + " " + TEXT + " printable=1 visible=1\n", Read("t.pdf"));
        }

        [Fact]
        public void AddPermissionToOFDRecordsThePermissionSet()
        {
            String ofdPath = TwoPageDocument("OFD");
            // Unset fields keep their defaults, and the expected JSON lists every field in
            // declaration order, with StartDate as null.
            Permissions permissions = new Permissions { Edit = false, PrintScreen = false, Copies = 3, EndDate = new DateTime(2027, 1, 31) };
            Assert.True(m_Agent.AddPermissionToOFD(ofdPath, Out("p.ofd"), permissions));
            Assert.Equal(File.ReadAllText(ofdPath) + "permissions: {\"Edit\":false,\"Annotate\":true,\"Export\":true,\"Signature\":true,"
                + "\"Watermark\":true,\"PrintScreen\":false,\"Printable\":true,\"Copies\":3,\"StartDate\":null,\"EndDate\":\"2027-01-31T00:00:00\"}\n", Read("p.ofd"));
        }

        [Fact]
        public void ImagesToOFDWithTextFromPathListAndImageBytes()
        {
            // Text marks from ImagesToOFD are expected without printable or visible fields, unlike
            // the AddTextMark calls.
            String expected = "OFD stand-in document\npage: 一\npage: two\nmark: " + POSITION + " " + TEXT + "\n";
            List<String> srcList = new List<String> { Write("1.jpg", "一"), Write("2.jpg", "two") };
            Assert.True(m_Agent.ImagesToOFD(srcList, Out("l.ofd"), m_TextInfo, m_Position));
            Assert.Equal(expected, Read("l.ofd"));
            // The first image's bytes end in a newline, yet the same expected text applies, since
            // only the first line becomes page text.
            List<ImgInfo> imgList = new List<ImgInfo> { new ImgInfo { ImageData = Encoding.UTF8.GetBytes("一\n"), ImageType = "jpg" },
                new ImgInfo { ImageData = Encoding.UTF8.GetBytes("two"), ImageType = "png" } };
            Assert.True(m_Agent.ImagesToOFD(imgList, Out("b.ofd"), m_TextInfo, m_Position));
            Assert.Equal(expected, Read("b.ofd"));
            Assert.True(m_Agent.ImagesToOFD(srcList[1], Out("s.ofd"), m_TextInfo, m_Position));
            Assert.Equal("OFD stand-in document\npage: two\nmark: " + POSITION + " " + TEXT + "\n", Read("s.ofd"));
        }

        [Fact]
        public void ImagesToOFDWithImageMarkFromPathListAndImageBytes()
        {
            ImageInfo imageInfo = new ImageInfo { ImageData = new Byte[5], ImageType = "png", Visible = false };
            String mark = "mark: " + POSITION + " image=png bytes=5 printable=1 visible=0\n";
            List<String> srcList = new List<String> { Write("1.jpg", "一"), Write("2.jpg", "two") };
            Assert.True(m_Agent.ImagesToOFD(srcList, Out("l.ofd"), imageInfo, m_Position));
            Assert.Equal("OFD stand-in document\npage: 一\npage: two\n" + mark, Read("l.ofd"));
            // These three bytes are expected to give an empty page line, while the image mark
            // still follows both pages.
            List<ImgInfo> imgList = new List<ImgInfo> { new ImgInfo { ImageData = new Byte[] { 0x89, 0, 1 }, ImageType = "png" },
                new ImgInfo { ImageData = Encoding.UTF8.GetBytes("two"), ImageType = "jpg" } };
            Assert.True(m_Agent.ImagesToOFD(imgList, Out("b.ofd"), imageInfo, m_Position));
            Assert.Equal("OFD stand-in document\npage: \npage: two\n" + mark, Read("b.ofd"));
            Assert.True(m_Agent.ImagesToOFD(srcList[0], Out("s.ofd"), imageInfo, m_Position));
            Assert.Equal("OFD stand-in document\npage: 一\n" + mark, Read("s.ofd"));
        }

        [Fact]
        public void GetFileTextReadsEachPage()
        {
            // Key 5 is expected to survive, because DataCodec.DecodeInto sets keys in an existing
            // dictionary and never clears it.
            Dictionary<int, String> textDict = new Dictionary<int, String> { { 5, "kept" } };
            Assert.True(m_Agent.GetFileText(TwoPageDocument("PDF"), ref textDict));
            Assert.Equal(new Dictionary<int, String> { { 5, "kept" }, { 0, "Alpha" }, { 1, "Beta" } }, textDict);
        }

        [Fact]
        public void GetOcrTextReadsAnImagesText()
        {
            Dictionary<int, String> textDict = new Dictionary<int, String>();
            // The line ends at \r\n and the quotes inside are kept, so both the line split and the
            // JSON escaping are checked.
            Assert.True(m_Agent.GetOcrText(Write("scan.png", "扫描 \"件\"\r\nmore"), ref textDict));
            Assert.Equal(new Dictionary<int, String> { { 0, "扫描 \"件\"" } }, textDict);
        }

        [Fact]
        public void RefusedAgentMakesEveryCallReturnFalse()
        {
            String ofdPath = TwoPageDocument("OFD");
            List<String> srcList = new List<String> { Write("1.png", "x") };
            Dictionary<int, String> textDict = new Dictionary<int, String>();
            Dictionary<String, String> fileInfo = null;
            List<Dictionary<String, String>> metasList = null;
            // One agent has an empty base URL and the other a type cast from 7; every listed call
            // on each must return false.
            foreach (ConvertAgent agent in new[] { new ConvertAgent(""), new ConvertAgent("http://localhost:1", (ConvertAgent.ConvertAgentType)7) })
            {
                Assert.False(agent.OfficeToOFD(srcList[0], Out("r.ofd")));
                Assert.False(agent.OfficeToPDF(srcList, Out("r.pdf")));
                Assert.False(agent.GetMetaData(ofdPath, ref metasList));
                Assert.False(agent.GetOFDFileInfo(ofdPath, ref fileInfo));
                Assert.False(agent.ImagesToDoubleLayerOFD(srcList, Out("r.ofd"), ref textDict));
                Assert.False(agent.ImagesToDoubleLayerPDF(srcList, Out("r.pdf")));
                Assert.False(agent.AddTextMarkToOFD(ofdPath, Out("r.ofd"), m_TextInfo, m_Position));
                Assert.False(agent.AddPermissionToOFD(ofdPath, Out("r.ofd"), new Permissions()));
                Assert.False(agent.ImagesToOFD(srcList[0], Out("r.ofd"), m_TextInfo, m_Position));
                Assert.False(agent.GetFileText(ofdPath, ref textDict));
                Assert.False(agent.GetOcrText(ofdPath, ref textDict));
            }
            // Refused calls must leave no output file behind.
            Assert.False(File.Exists(Out("r.ofd")) || File.Exists(Out("r.pdf")));
        }

        [Fact]
        public void MissingOrEmptyArgumentsReturnFalseBeforeNativeCode()
        {
            String ofdPath = TwoPageDocument("OFD");
            Dictionary<int, String> textDict = null;
            // An empty output path, an empty source list, an empty image type, a null position and
            // an empty ImgInfo list must each return false.
            Assert.False(m_Agent.OfficeToOFD(ofdPath, ""));
            Assert.False(m_Agent.OfficeToPDF(new List<String>(), Out("e.pdf")));
            Assert.False(m_Agent.AddImageMarkToOFD(ofdPath, Out("e.ofd"), new Byte[1], "", m_Position));
            Assert.False(m_Agent.AddTextMarkToOFD(ofdPath, Out("e.ofd"), m_TextInfo, null));
            Assert.False(m_Agent.ImagesToOFD(new List<ImgInfo>(), Out("e.ofd"), m_TextInfo, m_Position));
            // A null textDict makes GetFileText return false, unlike ImagesToDoubleLayerOFD, which
            // fills a null dictionary.
            Assert.False(m_Agent.GetFileText(ofdPath, ref textDict));
            Assert.False(File.Exists(Out("e.ofd")));
        }

        [Fact]
        public void SourcesTheStandInCannotReadGiveFalse()
        {
            String pdfPath = TwoPageDocument("PDF");
            String missing = Out("missing.docx");
            Dictionary<String, String> fileInfo = null;
            Dictionary<int, String> textDict = new Dictionary<int, String>();
            List<Dictionary<String, String>> metasList = null;
            // One unreadable source among several fails the whole merge rather than skipping it.
            Assert.False(m_Agent.OfficeToOFD(new List<String> { Write("a.docx", "a"), missing }, Out("x.ofd")));
            Assert.False(m_Agent.GetMetaData(missing, ref metasList));
            // Passing a PDF to OFD-only calls must fail.
            Assert.False(m_Agent.GetOFDFileInfo(pdfPath, ref fileInfo));
            Assert.False(m_Agent.AddTextMarkToOFD(pdfPath, Out("x.ofd"), m_TextInfo, m_Position));
            Assert.False(m_Agent.ImagesToDoubleLayerOFD(new List<String> { missing }, Out("x.ofd"), ref textDict));
            // A missing attachment file fails the call even when the image list is otherwise
            // usable.
            Assert.False(m_Agent.ImagesToDoubleLayerPDF(new List<String> { pdfPath }, Out("x.pdf"), 127, null,
                new List<AttachmentInfo> { new AttachmentInfo { Name = "a", FilePath = missing } }));
            // A plain .txt file is expected to yield no text and a false result.
            Assert.False(m_Agent.GetFileText(Write("plain.txt", "text"), ref textDict));
            // An output path in a directory that does not exist must fail rather than create the
            // directory.
            Assert.False(m_Agent.OfficeToOFD(pdfPath, Path.Combine(m_Dir, "no-dir", "x.ofd")));
            Assert.False(File.Exists(Out("x.ofd")) || File.Exists(Out("x.pdf")));
        }

        [Fact]
        public void DoubleLayerTextCallFillsANullTextDict()
        {
            Dictionary<int, String> textDict = null;
            // textDict starts null, and DataCodec.DecodeInto creates it before setting page 0.
            Assert.True(m_Agent.ImagesToDoubleLayerOFD(new List<String> { Write("1.png", "Only") }, Out("d.ofd"), ref textDict));
            Assert.Equal("Only", textDict[0]);
        }
    }
}
