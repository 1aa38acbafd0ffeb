/*
 * Drives a ConvertAgent over HTTP at the base URL in args[0] through one chain. It merges the
 * Office files between the first and last arguments into an intermediate OFD titled "Example",
 * then stamps a text mark on page 0 into the output path. It then prints that output's file info
 * and per-page text. Each failed call returns 1 through Fail, and too few arguments return 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelrefen.yh_sdk;

// Converts Office files into one OFD with a title, stamps a text mark on its first page, and
// prints the OFD's file info and text.
// 用法: dotnet run --project example -- <baseUrl> <office文件>... <输出OFD文件>
if (args.Length < 3)
{
    Console.Error.WriteLine("usage: Example <baseUrl> <officeFile>... <outFile.ofd>");
    return 2;
}
String outFilePath = args[args.Length - 1];
String mergedFilePath = outFilePath + ".merged.ofd";
// With arguments "u a.docx b.docx out.ofd", Skip(1).Take(2) yields a.docx and b.docx; the last
// argument is always the output.
List<String> srcFilePathList = args.Skip(1).Take(args.Length - 2).ToList();
ConvertAgent agent = new ConvertAgent(args[0], ConvertAgent.ConvertAgentType.HTTP);

Dictionary<String, String> metas = new Dictionary<String, String> { { "title", "Example" } };
if (!agent.OfficeToOFD(srcFilePathList, mergedFilePath, metas))
{
    return Fail("OfficeToOFD");
}
TextInfo textInfo = new TextInfo { Text = "EXAMPLE", FontName = "SimSun", FontSize = 12 };
MarkPosition markPosition = new MarkPosition { PageIndex = 0, X = 10, Y = 10, Width = 40, Height = 10 };
bool isMarked = agent.AddTextMarkToOFD(mergedFilePath, outFilePath, textInfo, markPosition);
// The intermediate file is deleted before isMarked is checked, so it is removed whether the
// marking succeeded or not.
System.IO.File.Delete(mergedFilePath);
if (!isMarked)
{
    return Fail("AddTextMarkToOFD");
}

Dictionary<String, String> fileInfo = new Dictionary<String, String>();
if (!agent.GetOFDFileInfo(outFilePath, ref fileInfo))
{
    return Fail("GetOFDFileInfo");
}
foreach (KeyValuePair<String, String> pair in fileInfo)
{
    Console.WriteLine(pair.Key + ": " + pair.Value);
}
Dictionary<int, String> textDict = new Dictionary<int, String>();
if (!agent.GetFileText(outFilePath, ref textDict))
{
    return Fail("GetFileText");
}
foreach (KeyValuePair<int, String> pair in textDict)
{
    Console.WriteLine("page " + pair.Key + ": " + pair.Value);
}
return 0;

static int Fail(String call)
{
    Console.Error.WriteLine(call + " failed");
    return 1;
}
