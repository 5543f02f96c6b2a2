using System;
using System.Text;

using System.IO;


namespace TextReader
{
    internal static class TextEncoding
    {
        /// <summary>
        /// This checks only the first four bytes, and a file with none of the listed marks is
        /// reported as ASCII, not Encoding.Default.
        /// </summary>
        public static Encoding GetEncoding(string filename)
        {
            // Read the BOM
            var bom = new byte[4];
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                file.Read(bom, 0, 4);
            }
            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            // The four-byte check comes after the two-byte FF FE check, so a UTF-32 little-endian
            // mark is reported as UTF-16LE here.
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return Encoding.GetEncoding("utf-32BE");
            else return Encoding.ASCII;

        }
        /// <summary>
        /// BOM checks go from longest to shortest so the UTF-32LE mark FF FE 00 00 is not taken as
        /// UTF-16LE. After that come a UTF-8 scan, null-byte counts, a declared charset, and a
        /// fixed fallback.
        /// </summary>
        public static Encoding DetectTextEncoding(string filename, out string text, int taster = 1000)
        {
            byte[] byteText = File.ReadAllBytes(filename);

            //0: Check the file for a preamble
            if (byteText.Length >= 4 && byteText[0] == 0x00 && byteText[1] == 0x00 && byteText[2] == 0xFE && byteText[3] == 0xFF)
            {
                text = Encoding.GetEncoding("utf-32BE").GetString(byteText, 4, byteText.Length - 4);
                return Encoding.GetEncoding("utf-32BE");
            }
            else if (byteText.Length >= 4 && byteText[0] == 0xFF && byteText[1] == 0xFE && byteText[2] == 0x00 && byteText[3] == 0x00)
            {
                text = Encoding.UTF32.GetString(byteText, 4, byteText.Length - 4);
                return Encoding.UTF32;
            }
            else if (byteText.Length >= 2 && byteText[0] == 0xFE && byteText[1] == 0xFF)
            {
                text = Encoding.BigEndianUnicode.GetString(byteText, 2, byteText.Length - 2);
                return Encoding.BigEndianUnicode;
            }
            else if (byteText.Length >= 2 && byteText[0] == 0xFF && byteText[1] == 0xFE)
            {
                text = Encoding.Unicode.GetString(byteText, 2, byteText.Length - 2);
                return Encoding.Unicode;
            }
            else if (byteText.Length >= 3 && byteText[0] == 0xEF && byteText[1] == 0xBB && byteText[2] == 0xBF)
            {
                text = Encoding.UTF8.GetString(byteText, 3, byteText.Length - 3);
                return Encoding.UTF8;
            }
            else if (byteText.Length >= 3 && byteText[0] == 0x2b && byteText[1] == 0x2f && byteText[2] == 0x76)
            {
                text = Encoding.UTF7.GetString(byteText, 3, byteText.Length - 3);
                return Encoding.UTF7;
            }
            else if (taster == 0 || taster > byteText.Length) //1. Unicode             
                taster = byteText.Length;    // Taster size can't be bigger than the filesize obviously.

            // 2. UTF-8 Without BOM
            int i = 0;
            bool utf8 = false;
            // Stopping four bytes short keeps the lookahead at i+3 inside the sample; a sample of
            // four bytes or fewer skips the scan.
            while (i < taster - 4)
            {
                if (byteText[i] <= 0x7F)
                {
                    i += 1; continue;     // These are all valid in UTF-8, so just move to the next byte.
                }
                if (byteText[i] >= 0xC2 && byteText[i] <= 0xDF && byteText[i + 1] >= 0x80 && byteText[i + 1] < 0xC0)
                {
                    i += 2; utf8 = true;
                    continue;     // Two byte character.
                }
                if (byteText[i] >= 0xE0 && byteText[i] <= 0xEF && byteText[i + 1] >= 0x80 && byteText[i + 1] < 0xC0 && byteText[i + 2] >= 0x80 && byteText[i + 2] < 0xC0)
                {
                    i += 3;
                    utf8 = true;
                    continue;
                }
                if (byteText[i] >= 0xF0 && byteText[i] <= 0xF4 && byteText[i + 1] >= 0x80 && byteText[i + 1] < 0xC0 && byteText[i + 2] >= 0x80 && byteText[i + 2] < 0xC0 && byteText[i + 3] >= 0x80 && byteText[i + 3] < 0xC0)
                {
                    i += 4;
                    utf8 = true;
                    continue;
                }
                else
                {
                    // It's NOT valid UTF-8.
                    utf8 = false; break;
                }
            }
            // One multi-byte sequence is enough, but the break on any invalid sequence clears the
            // flag, so a pure-ASCII sample never counts as UTF-8.
            if (utf8 == true)
            {
                text = Encoding.UTF8.GetString(byteText);
                return Encoding.UTF8;
            }
            double threshold = 0.1; // by doing this we allow for data noise or single-character binary values e.g. #0. 
            //                          Set to zero for absolutely plain text.

            // 3. UTF-16 Big Endian Without BOM
            // find occurrences of on byte counts...
            int count = 0;
            for (int j = 0; j < taster; j += 2)
            {
                if (byteText[j] == 0) count++;
            }
            // About every second byte is read, so the ratio tops out near 0.5; with a 1000-byte
            // sample, more than 100 zeros at even offsets picks big-endian.
            if (((double)count / taster) > threshold)
            {
                text = Encoding.BigEndianUnicode.GetString(byteText);
                return Encoding.BigEndianUnicode;
            }
            // 4. UTF-16 Little Endian Without BOM
            count = 0;
            for (int j = 1; j < taster; j += 2)
            {
                if (byteText[j] == 0) count++;
            }
            if (((double)count / taster) > threshold)
            {
                text = Encoding.Unicode.GetString(byteText);
                return Encoding.Unicode;
            }


            // 5. Declared charset
            for (int jj = 0; jj < taster - 9; jj++)
            {       //   | is OR examples:  <(c|C)(h|H)(a|A)(r|R)(s|S)(e|E)(t|T)=> | <charset=>
                if (   //   | '[Xx]' is also OR examples: [Hh] for [Hh]ello  &  [Yy][Aa] for [Yy]es.
                       // Note how the second example's C and Y can come in upper or lower case.
                       ((byteText[jj] == 0x63 || byteText[jj] == 0x43) &&   // c or C
                       (byteText[jj + 1] == 0x68 || byteText[jj + 1] == 0x48) &&   // h or H
                       (byteText[jj + 2] == 0x61 || byteText[jj + 2] == 0x41) &&   // a or A
                       (byteText[jj + 3] == 0x72 || byteText[jj + 3] == 0x52) &&   // r or R
                       (byteText[jj + 4] == 0x73 || byteText[jj + 4] == 0x53) &&   // s or S
                       (byteText[jj + 5] == 0x65 || byteText[jj + 5] == 0x45) &&   // e or E
                       (byteText[jj + 6] == 0x74 || byteText[jj + 6] == 0x54) &&   // t or T
                       (byteText[jj + 7] == 0x3d)                               // =
                       ) || (                                                   // OR
                       (byteText[jj] == 0x65 || byteText[jj] == 0x45) &&           // e or E
                       (byteText[jj + 1] == 0x6e || byteText[jj + 1] == 0x4e) &&   // n or N
                       (byteText[jj + 2] == 0x63 || byteText[jj + 2] == 0x43) &&   // c or C
                       (byteText[jj + 3] == 0x6f || byteText[jj + 3] == 0x4f) &&   // o or O
                       (byteText[jj + 4] == 0x64 || byteText[jj + 4] == 0x44) &&   // d or D
                       (byteText[jj + 5] == 0x69 || byteText[jj + 5] == 0x49) &&   // i or I
                       (byteText[jj + 6] == 0x6e || byteText[jj + 6] == 0x4e) &&   // n or N
                       (byteText[jj + 7] == 0x67 || byteText[jj + 7] == 0x47) &&   // g or G
                       (byteText[jj + 8] == 0x3d)                             // =
                       ))
                {

                    // The jump lands right after '=': 8 bytes for "charset=", 9 for "encoding=".
                    if (byteText[jj] == 0x63 || byteText[jj] == 0x43)// c or C
                        jj += 8;
                    else
                        jj += 9;
                    if (byteText[jj] == 0x22 || byteText[jj] == 0x27) jj++;//skip quote 
                    int nameStart = jj;
                    // The name runs over letters, digits, '-' and '_', so a closing quote or a
                    // space ends it.
                    while (jj < taster &&
                        (byteText[jj] == 0x5F || byteText[jj] == 0x2d || (byteText[jj] >= 0x30 && byteText[jj] <= 0x39) || (byteText[jj] >= 0x61 && byteText[jj] <= 0x7A) || (byteText[jj] >= 0x41 && byteText[jj] <= 0x5A)) //encodinds characers
                        )                                                           //ascii code ver.
                        jj++;
                    byte[] chname = new byte[jj - nameStart];
                    Array.Copy(byteText, nameStart, chname, 0, jj - nameStart);
                    try
                    {
                        string name = Encoding.ASCII.GetString(chname);
                        text = Encoding.GetEncoding(name).GetString(byteText);
                        return Encoding.GetEncoding(name);
                    }
                    catch
                    {
                        // An unknown or empty name stops the search and goes to the fallback, even
                        // if a later declaration would have matched.
                        break;
                        //can't get right charset
                    }

                }
            }
            // Fall back to EUC-KR
            text = Encoding.GetEncoding("euc-kr").GetString(byteText);
            return Encoding.GetEncoding("euc-kr");
        }
    }
}
