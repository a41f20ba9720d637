/*
 * Text helpers. The first pair is a reversible, space-separated encoding that keeps ASCII letters
 * and digits and writes every other character as its code page 936 bytes in hex. SplitLength cuts
 * strings into fixed-length pieces and is used by BinHash.HexToBin. GetChar builds random strings
 * from selectable character pools. StrEncode and StrDecode rely on BinHash for the hex conversion
 * in each direction.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace quaravel.Func
{
    public static class CharVal
    {
        /// <summary>
        /// 字符串编码：数字和字母原样保留，其他字符转为GBK编码的16进制，以空格分隔
        /// </summary>
        /// <param name="EncodeStr"></param>
        /// <returns></returns>
        public static string StrEncode(string EncodeStr)
        {
            // Each character becomes its own token followed by a space, so "a b" yields "a", "20",
            // "b" and, after the final Trim, "a 20 b". A character stored as two bytes in code
            // page 936 gives a four-digit token.
            string ret = "";
            foreach (char c in EncodeStr)
            {
                if (c >= '0' && c <= '9' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                    ret += c + " ";
                }
                else
                {
                    ret += BinHash.BinToHex(Encoding.GetEncoding(936).GetBytes(c.ToString()), false) + " ";
                }
            }
            ret = ret.Trim();
            return ret;
        }

        /// <summary>
        /// 字符串解码：以空格分隔，单个字符原样保留，其他按GBK编码的16进制还原
        /// </summary>
        /// <param name="DecodeStr"></param>
        /// <returns></returns>
        public static string StrDecode(string DecodeStr)
        {
            string ret = "";
            // Empty entries are dropped, so runs of spaces do no harm. Decoding relies on
            // StrEncode's output: a kept letter or digit is a one-character token, while an
            // encoded character has at least two hex digits, so "a 20 b" decodes to "a b".
            string[] hs = DecodeStr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in hs)
            {
                if (s.Length < 2)
                {
                    ret += s;
                }
                else
                {
                    // A token of two or more characters that is not hex makes HexToBin throw, and
                    // the exception is not caught here.
                    ret += System.Text.Encoding.GetEncoding(936).GetString(BinHash.HexToBin(s));
                }
            }
            return ret;
        }

        /// <summary>
        /// 按指定长度分割字符串
        /// </summary>
        /// <param name="SourceString">需要分割的字符串</param>
        /// <param name="Length">分割字符串的长度</param>
        /// <returns></returns>
        public static List<string> SplitLength(string SourceString, int Length)
        {
            List<string> hs = new List<string>();
            // Works on the trimmed string and cuts it into pieces of Length characters, with a
            // shorter last piece: "abcde" with 2 gives "ab", "cd", "e". A blank string gives an
            // empty list.
            for (int i = 0; i < SourceString.Trim().Length; i += Length)
            {
                if (SourceString.Trim().Length - i >= Length)
                {
                    hs.Add(SourceString.Trim().Substring(i, Length));
                }
                else
                {
                    hs.Add(SourceString.Trim().Substring(i, SourceString.Trim().Length - i));
                }
            }
            return hs;
        }

        /// <summary>
        /// 随机生成指定长度的字符串
        /// </summary>
        /// <param name="Length">字符串长度</param>
        /// <returns>字符串</returns>
        /// <remarks>默认包含大小写字母和数字</remarks>
        public static string GetChar(int Length)
        {
            // The default pool is 26 lowercase letters, 26 uppercase letters and 10 digits, 62
            // characters in all.
            return GetChar(Length, true, true, true, false);
        }

        /// <summary>
        /// 随机生成指定长度的字符串
        /// </summary>
        /// <param name="Length">字符串长度</param>
        /// <param name="Lower">允许小写字母</param>
        /// <param name="Upper">允许大写字母</param>
        /// <param name="Num">允许数字</param>
        /// <param name="Special">允许特殊字符</param>
        /// <returns>字符串</returns>
        public static string GetChar(int Length, bool Lower, bool Upper, bool Num, bool Special)
        {
            string SourceString = "";
            Random r;
            string CharString;
            int CharPos, i;
            CharString = "";

            // The pool is the enabled sets joined together, and every position in it is equally
            // likely to be drawn. With every flag false the pool is empty, and any positive Length
            // ends in an ArgumentOutOfRangeException from Substring.
            if (Lower)
            {
                SourceString += "abcdefghijklmnopqrstuvwxyz";
            }

            if (Upper)
            {
                SourceString += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }

            if (Num)
            {
                SourceString += "0123456789";
            }

            if (Special)
            {
                SourceString += @"~!@#$%^&*()_+`-=[]{}\|:"";'<>,.?/αβγδεζηθικλμνξοπρστυφχψωΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩабвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯㄅㄉˇˋㄓˊ˙ㄚㄞㄢㄦㄆㄊㄍㄐㄔㄗㄧㄛㄟㄣㄇㄋㄎㄑㄕㄘㄨㄜㄠㄤㄈㄌㄏㄒㄖㄙㄩㄝㄡㄥāáǎàōóǒòêēéěèīíǐìūúǔùǖǘǚǜüァィゥヴェォカヵキクケヶコサシスセソタチツッテトヰンナニヌネノハヒフヘホヱマミムメモャョヮヲぁぃぅぇぉかきくけこんさしすせそたちつってとゐなにぬねのはひふへほゑまみむめもゃゅょゎを。，、；：？！…—·ˉˇ¨‘’“”々～‖∶＂＇｀｜〃〔〕〈〉《》「」『』．〖〗【】（）［］｛｝ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩⅪⅫ⒈⒉⒊⒋⒌⒍⒎⒏⒐⒑㈠㈡㈢㈣㈤㈥㈦㈧㈨㈩⑴⑵⑶⑷⑸⑹⑺⑻⑼⑽⒒⒓⒔⒕⒖⒗⒘⒙⒚⒛①②③④⑤⑥⑦⑧⑨⑩⑾⑿⒀⒁⒂⒃⒄⒅⒆⒇≈≡≠＝≤≥＜＞≮≯∷±＋－×÷／∫∮∝∞∧∨∑∏∪∩∈∵∴⊥∥∠⌒⊙≌∽√°′″＄￡￥‰％℃¤￠┌┍┎┏┐┑┒┓─┄┈├┝┞┟┠┡┢┣│┆┊┬┭┮┯┰┱┲┳┼┽┾┿╀╁╂╃└┕┖┗┘┙┚┛━┅┉┤┥┦┧┨┩┪┫┃┇┋┴┵┶┷┸┹┺┻╄╅╆╇╈╉╊╋§№△☆★○●◎◇◆□■△▲※→←↑↓〓＃＆＠＼＾＿￣―♂♀";
            }

            // Seeding from a new Guid's hash gives each call its own seed, so calls made in quick
            // succession are unlikely to repeat a sequence.
            r = new Random(Guid.NewGuid().GetHashCode());
            for (i = 0; i < Length; i++)
            {
                CharPos = r.Next(0, SourceString.Length);
                CharString += SourceString.Substring(CharPos, 1);
            }

            return CharString;
        }
    }
}
