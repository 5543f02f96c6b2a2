/*
 * Checks TextEncoding.DetectTextEncoding by writing known bytes to a temporary file and comparing
 * the returned encoding, by WebName, and the decoded text with what was written. Cases cover byte
 * order marks, UTF-8 and UTF-16 without a mark, a declared charset and the plain ASCII fallback.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace TextReader.Tests
{
    public class TextEncodingTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a fresh instance per test, so each test writes its own temporary file and
        /// Dispose deletes it.
        /// </summary>
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        private Encoding Detect(byte[] bytes, out string text)
        {
            File.WriteAllBytes(path, bytes);
            return TextEncoding.DetectTextEncoding(path, out text, 1000);
        }

        // The UTF-32 LE mark begins with the UTF-16 LE one, so it shows the longer mark is tried first.
        [Theory]
        [InlineData("utf-8")]
        [InlineData("utf-16")]
        [InlineData("utf-16BE")]
        [InlineData("utf-32")]
        public void ByteOrderMarkIsFoundAndLeftOutOfTheText(string name)
        {
            Encoding encoding = Encoding.GetEncoding(name);
            byte[] bytes = encoding.GetPreamble().Concat(encoding.GetBytes("本 line")).ToArray();

            Encoding found = Detect(bytes, out string text);

            // WebName is compared instead of the Encoding objects, whose equality also weighs
            // settings such as emitting a mark.
            Assert.Equal(encoding.WebName, found.WebName);
            Assert.Equal("本 line", text);
        }

        [Theory]
        [InlineData("first line\nsecond 本 line")]
        [InlineData("first line\nsecond \U0001F600 line")]
        public void Utf8WithoutMarkIsFoundByItsSequences(string content)
        {
            // The second case adds a four-byte sequence, which C# holds as a surrogate pair.
            Encoding found = Detect(new UTF8Encoding(false).GetBytes(content), out string text);

            Assert.Equal(Encoding.UTF8.WebName, found.WebName);
            Assert.Equal(content, text);
        }

        [Theory]
        [InlineData("utf-16")]
        [InlineData("utf-16BE")]
        public void Utf16WithoutMarkIsFoundByItsZeroBytes(string name)
        {
            Encoding encoding = Encoding.GetEncoding(name);

            // ASCII text in UTF-16 has a zero in every other byte: 'p' is 70 00 in little-endian
            // order and 00 70 in big-endian, which tells the two apart.
            Encoding found = Detect(encoding.GetBytes("plain line of text"), out string text);

            Assert.Equal(encoding.WebName, found.WebName);
            Assert.Equal("plain line of text", text);
        }

        [Fact]
        public void DeclaredCharsetIsUsed()
        {
            string content = "<meta charset=\"shift_jis\">\nこんにちは";
            Encoding sjis = Encoding.GetEncoding("shift_jis");

            Encoding found = Detect(sjis.GetBytes(content), out string text);

            Assert.Equal(sjis.WebName, found.WebName);
            Assert.Equal(content, text);
        }

        [Fact]
        public void PlainAsciiFallsBackToEucKr()
        {
            Encoding found = Detect(Encoding.ASCII.GetBytes("only plain ascii here"), out string text);

            // Pure ASCII decodes the same under EUC-KR, so the text still matches.
            Assert.Equal("euc-kr", found.WebName);
            Assert.Equal("only plain ascii here", text);
        }
    }
}
