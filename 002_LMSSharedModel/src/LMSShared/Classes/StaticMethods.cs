/*
 * Static helpers shared across the model: a check-digit validation of shipping-container numbers,
 * MD5 hex hashing of a string, a DistinctBy extension, and GZip compression and decompression of
 * byte arrays. Each method keeps no state and can be called in any order; Decompress reverses
 * Compress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;


namespace LMSShared.Classes
{
    public static class StaticMethods
    {
        /// <summary>
        /// Requires four letters in either case followed by seven digits, then recomputes the check
        /// digit from the first ten characters and compares it with the eleventh. Null or wrongly
        /// shaped input returns false. "ABCU1234560" maps to 10,12,13,32 and the digits 1-6, with
        /// weighted sum 5478. Since 5478 mod 11 is 0, it is valid, while "ABCU1234567" is not.
        /// </summary>
        public static bool IsContainerNumberValid(string containerNumber)
        {
            const string ISO_REG_EXP = @"^[a-z,A-Z]{4}[0-9]{7}$";
            Regex regex = new Regex(ISO_REG_EXP);

            if (!regex.IsMatch(containerNumber ?? string.Empty))
            {
                return false;
            }

            //Container Check Digit Calculator
            if (containerNumber.Length == 11)
            {
                int checkDigit = 0;
                if (int.TryParse(containerNumber[10].ToString(), out checkDigit))
                {
                    // Assigns letter values starting at A=10 and skipping every multiple of 11,
                    // giving A=10, B=12, L=23, V=34 and Z=38.
                    int n = 10;
                    var table = new List<KeyValuePair<char, int>>();
                    for (int i = 65; i < 91; i++)
                    {
                        if (n < 11)
                        {
                            var tableValueIR = new KeyValuePair<char, int>(((char)i), n);
                            table.Add(tableValueIR);
                        }
                        else
                        {
                            if (n % 11 == 0)
                            {
                                n++;
                            }
                            var tableValue = new KeyValuePair<char, int>(((char)i), n);
                            table.Add(tableValue);
                        }
                        n++;
                    }

                    var numberArray = new List<int>();
                    for (int i = 0; i < 10; i++)
                    {
                        int number = 0;
                        char c = containerNumber[i];
                        if (!int.TryParse(c.ToString(), out number))
                        {
                            // Lower-case letters are upper-cased so they look up the same values
                            // as capitals.
                            int alphaCharacter = char.ToUpper(c);
                            if (alphaCharacter < 65 || alphaCharacter > 90)
                            {
                                break;
                            }
                            int numberFromTable = table.Where(k => k.Key == char.ToUpper(c)).Select(k => k.Value).FirstOrDefault();
                            numberArray.Add(numberFromTable);
                        }
                        else
                        {
                            numberArray.Add(number);
                        }
                    }

                    int iteration = 1;
                    int checkDigitCalc = 0;
                    foreach (int number in numberArray)
                    {
                        checkDigitCalc = checkDigitCalc + (number * iteration);
                        // Weights double at each position, so the ten characters are weighted 1,
                        // 2, 4 and so on up to 512.
                        iteration = iteration * 2;
                    }

                    int mod = checkDigitCalc - (int)(Math.Floor((double)checkDigitCalc / 11) * 11);
                    // A remainder of 10 is matched against check digit 0, because only one digit
                    // is stored.
                    if (mod == 10)
                    {
                        mod = 0;
                    }
                    if (mod == checkDigit)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the MD5 digest as 32 lower-case hex characters. Encoding.Default differs between
        /// runtimes (UTF-8 on .NET Core, the system ANSI code page on .NET Framework), so non-ASCII
        /// input can hash differently on each.
        /// </summary>
        public static string GenerateMD5Hash(this string password)
        {
            byte[] textBytes = System.Text.Encoding.Default.GetBytes(password);
            MD5 cryptHandler = MD5.Create();
            byte[] hash = cryptHandler.ComputeHash(textBytes);
            string ret = String.Empty;
            for (int i = 0; i < hash.Length; i++)
            {
                ret += hash[i].ToString("x2");
            }
            return ret;
        }

        /// <summary>
        /// Keeps the first element for each key, in the order the keys first appear. Evaluation is
        /// deferred until the result is enumerated, and keys are boxed as object and compared with
        /// object.Equals.
        /// </summary>
        public static IEnumerable<t> DistinctBy<t>(this IEnumerable<t> list, Func<t, object> propertySelector)
        {
            return list.GroupBy(propertySelector).Select(x => x.First());
        }

        public static byte[] Compress(byte[] data)
        {
            byte[] bytes = null;

            using (var ms = new MemoryStream())
            {
                using (var compressionStream = new GZipStream(ms, CompressionMode.Compress))
                {
                    compressionStream.Write(data, 0, data.Length);
                    // Closing the GZip stream writes its final block and footer, so ToArray has to
                    // come after it or the output is cut short. MemoryStream.ToArray still works
                    // on a closed stream.
                    compressionStream.Close();
                    bytes = ms.ToArray();
                }
            }

            return bytes;

        }

        public static byte[] Decompress(byte[] compressedData)
        {
            byte[] bytes;

            using (var sourceStream = new MemoryStream(compressedData))
            {
                using (var zipStream = new GZipStream(sourceStream, CompressionMode.Decompress))
                {
                    var resultStream = new MemoryStream();
                    var buffer = new byte[0x1000];
                    while (true)
                    {
                        // Reads in 4 KB chunks until Read returns 0 at the end of the data; input
                        // that is not valid GZip makes this throw.
                        var read = zipStream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                            break;
                        resultStream.Write(buffer, 0, read);
                    }
                    zipStream.Close();
                    bytes = resultStream.ToArray();
                }
            }

            return bytes;
        }

    }
}
