/*
 * Reads the big-endian message id, error id and player id from the first six bytes of a raw reply
 * without building a message object.
 */
using System;
using UnityEngine;

namespace GameEngineLib
{
    public static class GameEngineMsg
    {
        public static ushort DecodeMessageId(byte[] resp)
        {
            // Each byte becomes two uppercase hex digits and the pair is parsed as hex, so the
            // bytes 0x1F and 0x05 give "1F05" = 7941, the same as (b0 << 8) | b1.
            string hexval = ByteToString(resp[0]) + ByteToString(resp[1]);
            return UInt16.Parse(hexval, 
                System.Globalization.NumberStyles.HexNumber);
        }

        public static ushort DecodeErrorId(byte[] resp)
        {
            string hexval = ByteToString(resp[2]) + ByteToString(resp[3]);
            return UInt16.Parse(hexval, 
                System.Globalization.NumberStyles.HexNumber);
        }

        public static ushort DecodePlayerId(byte[] resp)
        {

            string hexval = ByteToString(resp[4]) + ByteToString(resp[5]);
            return UInt16.Parse(hexval, 
                System.Globalization.NumberStyles.HexNumber);
        }

        private static string ByteToString(byte val)
        {
            string result = val.ToString("X");
            // A single digit such as "5" is padded to "05" so the second byte keeps the low
            // position.
            if (result.Length < 2)
                result = "0" + result;
            return result;
        }
    }
}
