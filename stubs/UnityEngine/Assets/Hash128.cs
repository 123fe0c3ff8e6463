// Stand-in for UnityEngine.Hash128: four 32-bit words, written and parsed as 32 hex digits (each word's bytes low first, as Unity does).
using System;
using System.Text;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
    {
        uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

        /// <summary>Reads up to 32 hex digits; digits that are missing or not hex leave the rest zero.</summary>
        public static Hash128 Parse(string hashString)
        {
            var bytes = new byte[16];
            if (hashString != null)
                for (int i = 0; i < 16 && 2 * i + 1 < hashString.Length; i++)
                {
                    int hi = Hex(hashString[2 * i]), lo = Hex(hashString[2 * i + 1]);
                    if (hi < 0 || lo < 0) break;
                    bytes[i] = (byte)(hi * 16 + lo);
                }
            return new Hash128(BitConverter.ToUInt32(bytes, 0), BitConverter.ToUInt32(bytes, 4), BitConverter.ToUInt32(bytes, 8), BitConverter.ToUInt32(bytes, 12));
        }
        static int Hex(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        public override string ToString()
        {
            var sb = new StringBuilder(32);
            foreach (var u in new[] { u0, u1, u2, u3 })
                for (int b = 0; b < 4; b++) sb.Append(((u >> (8 * b)) & 0xFF).ToString("x2"));
            return sb.ToString();
        }

        public bool Equals(Hash128 other) { return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return (int)(u0 ^ (u1 * 31) ^ (u2 * 961) ^ (u3 * 29791)); }
        public int CompareTo(Hash128 other) { return string.CompareOrdinal(ToString(), other.ToString()); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
