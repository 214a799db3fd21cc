// Stand-in for FMOD's core types: a GUID made from an event path by a stable hash, and the result codes the stand-in returns.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
    }

    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        // The path behind each GUID made so far, for System.lookupPath.
        static readonly Dictionary<GUID, string> paths = new Dictionary<GUID, string>();

        public bool IsNull { get { return Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0; } }

        /// <summary>The GUID of an event path: the MD5 of the path's text (the null GUID for no path); the same path always gives the same GUID.</summary>
        internal static GUID FromPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return default;
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path));
            var guid = new GUID
            {
                Data1 = BitConverter.ToInt32(hash, 0),
                Data2 = BitConverter.ToInt32(hash, 4),
                Data3 = BitConverter.ToInt32(hash, 8),
                Data4 = BitConverter.ToInt32(hash, 12),
            };
            paths[guid] = path;
            return guid;
        }

        internal static string PathOf(GUID guid)
        {
            return paths.TryGetValue(guid, out string path) ? path : null;
        }

        public bool Equals(GUID other) { return Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4; }
        public override bool Equals(object obj) { return obj is GUID g && Equals(g); }
        public override int GetHashCode() { return HashCode.Combine(Data1, Data2, Data3, Data4); }
        public static bool operator ==(GUID a, GUID b) { return a.Equals(b); }
        public static bool operator !=(GUID a, GUID b) { return !a.Equals(b); }
    }
}
