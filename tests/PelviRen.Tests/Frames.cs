using System;
using System.Linq;
using System.Text;

namespace PelviRen.Tests
{
    /// <summary>
    /// Builds reply frames as the instrument sends them: start, id, command, address, type, data
    /// or acknowledgement, checksum (the 16-bit sum of the ASCII before it, low byte first, in
    /// hex) and CR LF.
    /// </summary>
    static class Frames
    {
        public static byte[] Reply(char command, string address, string type, string payload, int checksumError = 0)
        {
            byte[] body = Encoding.ASCII.GetBytes("S" + "FFFFFFFF" + command + address + type + payload);
            int sum = body.Sum(b => b) + checksumError;
            byte[] checksum = BitConverter.GetBytes((short)sum);
            string checksumText = checksum[0].ToString("X2") + checksum[1].ToString("X2");
            return body.Concat(Encoding.ASCII.GetBytes(checksumText + "\r\n")).ToArray();
        }
    }
}
