// Stand-in for Spire.Doc, which no package registry serves: it turns a Word .docx into RTF (the
// text of its paragraphs) through the served package DocumentFormat.OpenXml. An old binary .doc
// is refused with an exception.
using System;
using System.IO;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    public enum FileFormat
    {
        Rtf,
    }

    public class Document
    {
        private readonly StringBuilder rtf = new StringBuilder();

        public void LoadFromFile(string fileName)
        {
            rtf.Clear();
            rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}");
            using (WordprocessingDocument word = WordprocessingDocument.Open(fileName, false))
            {
                foreach (Paragraph paragraph in word.MainDocumentPart.Document.Body.Descendants<Paragraph>())
                {
                    foreach (char c in paragraph.InnerText)
                    {
                        if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                        else if (c < 128) rtf.Append(c);
                        else rtf.Append(@"\u").Append((int)(short)c).Append('?');
                    }
                    rtf.Append(@"\par").Append("\r\n");
                }
            }
            rtf.Append('}');
        }

        public void SaveToStream(Stream stream, FileFormat format)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(rtf.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }
}
