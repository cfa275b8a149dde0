/*
 * Adds extension methods that fill a SecureString from plain characters, read it back as a managed
 * string, and compare it with another SecureString or a plain string. Both comparisons check
 * lengths first and decrypt through GetPassword only when the lengths match.
 */
namespace MiveTra.Base
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Security;

    public static class SecureStringExtensions
    {
        public static void CreatePassword(this SecureString secureString, IEnumerable<char> clearPassword)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException("secureString");
            }

            if (clearPassword == null)
            {
                throw new ArgumentNullException("clearPassword");
            }

            // Characters are appended in enumeration order; if secureString is already read-only,
            // the first AppendChar throws.
            foreach (var c in clearPassword)
            {
                secureString.AppendChar(c);
            }

            // After this no more characters can be appended; later AppendChar calls throw
            // InvalidOperationException.
            secureString.MakeReadOnly();
        }

        public static string GetPassword(this SecureString secureString)
        {
            var ptr = IntPtr.Zero;
            try
            {
                // If the conversion throws, ptr stays IntPtr.Zero and the finally block frees
                // nothing.
                ptr = Marshal.SecureStringToBSTR(secureString);
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    // The unmanaged copy is zeroed and then freed; the returned managed string
                    // stays in memory as usual.
                    Marshal.ZeroFreeBSTR(ptr);
                }
            }

        }

        public static bool SecureStringEqual(this SecureString secureString1, SecureString secureString2)
        {
            if (secureString1 == null)
            {
                throw new ArgumentNullException("secureString1");
            }

            if (secureString2 == null)
            {
                throw new ArgumentNullException("secureString2");
            }

            // Lengths must match before any decryption; for example 3 characters against 4 return
            // false at once.
            if (secureString1.Length != secureString2.Length)
            {
                return false;
            }

            var p1 = secureString1.GetPassword();
            var p2 = secureString2.GetPassword();
            // The comparison is ordinal, so "abc" and "ABC" are not equal.
            return string.Equals(p1, p2, StringComparison.Ordinal);
        }

        public static bool SecureStringEqual(this SecureString secureString, string clearPassword)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException("secureString");
            }
            if (clearPassword == null)
            {
                throw new ArgumentNullException("clearPassword");
            }

            if (secureString.Length != clearPassword.Length)
            {
                return false;
            }

            var p = secureString.GetPassword();
            // The comparison is ordinal and exact, with no case folding and no culture rules.
            return clearPassword.Equals(p, StringComparison.Ordinal);
        }
    }
}
