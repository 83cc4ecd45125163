// Stands in for the PDFium wrapper: opens a PDF file and reads its page count; it cannot decrypt.
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfiumLite
{
    public enum PdfError
    {
        Success,
        Unknown,
        CannotOpenFile,
        InvalidFormat,
        Password,
        Security,
        PageNotFound
    }

    public class PdfException : Exception
    {
        public PdfException(PdfError error, string message) : base(message)
        {
            Error = error;
        }

        public PdfError Error { get; }
    }

    public class PdfDocument : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private PdfDocument(string fileName, int pagesCount)
        {
            FileName = fileName;
            PagesCount = pagesCount;
        }

        public string FileName { get; }
        public int PagesCount { get; }

        public static PdfDocument OpenPdfDocument(string fileName, SecureString password)
        {
            string text;
            try
            {
                text = Latin1.GetString(File.ReadAllBytes(fileName));
            }
            catch (Exception ex)
            {
                throw new PdfException(PdfError.CannotOpenFile, ex.Message);
            }
            if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
            {
                throw new PdfException(PdfError.InvalidFormat, "Not a PDF file.");
            }
            // Any /Encrypt key ends the open, so no password is ever checked. Without a password
            // the error is Password, and with one it is Security. PDFium itself opens an encrypted
            // document when it is given the right password.
            if (Regex.IsMatch(text, @"/Encrypt\b"))
            {
                if (password == null || password.Length == 0)
                {
                    throw new PdfException(PdfError.Password, "The document is protected by a password.");
                }
                throw new PdfException(PdfError.Security, "Encrypted documents cannot be read here.");
            }
            // The page count comes from a text search, not from reading the document's object
            // structure. It is the largest /Count of any /Type /Pages object, including objects in
            // compressed object streams. For example, a root /Pages with /Count 12 and a child
            // /Pages with /Count 5 gives 12. Failing that, the count is the number of /Type /Page
            // matches.
            int count = 0;
            foreach (string part in Regex.Split(text + ObjectStreams(text), @"\bendobj\b"))
            {
                if (Regex.IsMatch(part, @"/Type\s*/Pages\b"))
                {
                    Match m = Regex.Match(part, @"/Count\s+(\d+)");
                    if (m.Success)
                    {
                        count = Math.Max(count, int.Parse(m.Groups[1].Value));
                    }
                }
            }
            if (count == 0)
            {
                count = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            }
            if (count == 0)
            {
                throw new PdfException(PdfError.InvalidFormat, "No pages found.");
            }
            return new PdfDocument(fileName, count);
        }

        private static string ObjectStreams(string text)
        {
            var sb = new StringBuilder();
            foreach (Match m in Regex.Matches(text, @"<<((?:(?!stream|endobj).)*?/Type\s*/ObjStm(?:(?!stream|endobj).)*?)>>\s*stream\r?\n", RegexOptions.Singleline))
            {
                Match len = Regex.Match(m.Groups[1].Value, @"/Length\s+(\d+)(?!\d|\s+\d+\s+R)");
                Match first = Regex.Match(m.Groups[1].Value, @"/First\s+(\d+)");
                int start = m.Index + m.Length;
                int end = len.Success ? start + int.Parse(len.Groups[1].Value) : text.IndexOf("endstream", start, StringComparison.Ordinal);
                if (!first.Success || end < start + 2 || end > text.Length)
                {
                    continue;
                }
                try
                {
                    using (var input = new MemoryStream(Latin1.GetBytes(text.Substring(start + 2, end - start - 2))))
                    using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
                    using (var output = new MemoryStream())
                    {
                        inflate.CopyTo(output);
                        string data = Latin1.GetString(output.ToArray());
                        int firstOffset = int.Parse(first.Groups[1].Value);
                        MatchCollection pairs = Regex.Matches(data.Substring(0, Math.Min(firstOffset, data.Length)), @"(\d+)\s+(\d+)");
                        for (int i = 0; i < pairs.Count; i++)
                        {
                            int from = firstOffset + int.Parse(pairs[i].Groups[2].Value);
                            int to = i + 1 < pairs.Count ? firstOffset + int.Parse(pairs[i + 1].Groups[2].Value) : data.Length;
                            if (from <= to && to <= data.Length)
                            {
                                sb.Append(' ').Append(data, from, to - from).Append(" endobj ");
                            }
                        }
                    }
                }
                catch (InvalidDataException)
                {
                }
            }
            return sb.ToString();
        }

        public void Dispose()
        {
        }
    }
}
