using System;

namespace com.hp.dfm.blackjack.provider.hep.Common.Bios
{
    public class ByteHelper
    {
        /// <summary>
        ///     Tells whether the input holds all of the pattern bytes from
        ///     the given offset on. An input too short to hold them does not match.
        /// </summary>
        public static bool Match(byte[] input, int offset, byte[] pattern)
        {
            if (input.Length - offset < pattern.Length)
            {
                return false;
            }

            for (int i = 0; i < pattern.Length; i++)
            {
                if (input[offset + i] != pattern[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
