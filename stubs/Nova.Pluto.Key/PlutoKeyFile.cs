// Stand-in for the key library's authorization password file (PlutoKeyFile). Written from
// PlutoManager's calls. File format (this stand-in's own): one line of base64 text; decoded and
// XORed with 0x5A byte by byte it is "PKF1", then the password and the two reserved fields, each
// as a 4-byte little-endian length and its UTF-8 bytes, then a 4-byte little-endian sum of all
// the bytes before it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nova.Pluto.Key
{
    /// <summary>Saves the authorization password with two reserved fields, and reads them back.</summary>
    public static class PlutoKeyFile
    {
        private const byte Mask = 0x5A;
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("PKF1");

        /// <summary>Writes the password and reserved fields to the file; false when it cannot.</summary>
        public static bool EncryptPasswordToFile(string fileName, string password, string reserved1, string reserved2)
        {
            List<byte> data = new List<byte>(Magic);
            foreach (string field in new[] { password, reserved1, reserved2 })
            {
                byte[] bytes = Encoding.UTF8.GetBytes(field ?? "");
                data.AddRange(BitConverter.GetBytes(bytes.Length));
                data.AddRange(bytes);
            }
            data.AddRange(BitConverter.GetBytes(Sum(data, data.Count)));
            byte[] masked = data.ToArray();
            for (int i = 0; i < masked.Length; i++)
            {
                masked[i] ^= Mask;
            }
            try
            {
                File.WriteAllText(fileName, Convert.ToBase64String(masked));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the password and reserved fields; false (with empty fields) when the file is
        /// missing or damaged.
        /// </summary>
        public static bool DecryptPasswordFile(string fileName, out string password, out string reserved1, out string reserved2)
        {
            password = reserved1 = reserved2 = "";
            if (!File.Exists(fileName))
            {
                return false;
            }
            byte[] data;
            try
            {
                data = Convert.FromBase64String(File.ReadAllText(fileName).Trim());
            }
            catch (FormatException)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= Mask;
            }
            if (data.Length < Magic.Length + 16 || Encoding.ASCII.GetString(data, 0, Magic.Length) != "PKF1"
                || BitConverter.ToUInt32(data, data.Length - 4) != Sum(data, data.Length - 4))
            {
                return false;
            }
            string[] fields = new string[3];
            int pos = Magic.Length;
            for (int i = 0; i < fields.Length; i++)
            {
                int length = BitConverter.ToInt32(data, pos);
                pos += 4;
                if (length < 0 || pos + length > data.Length - 4)
                {
                    return false;
                }
                fields[i] = Encoding.UTF8.GetString(data, pos, length);
                pos += length;
            }
            if (pos != data.Length - 4)
            {
                return false;
            }
            password = fields[0];
            reserved1 = fields[1];
            reserved2 = fields[2];
            return true;
        }

        private static uint Sum(IList<byte> data, int count)
        {
            uint sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += data[i];
            }
            return sum;
        }
    }
}
