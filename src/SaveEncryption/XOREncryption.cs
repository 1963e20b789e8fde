/*
 * Changes a byte array in place with a reversible shift of each byte, and returns the same array.
 */
using UnityEngine;

namespace SaveEncryption
{
    public class XOREncryption
    {
        public static byte[] Encrypt(byte[] bytes)
        {
            
            for (int i = 0; i < bytes.Length; i++)
            {
                // The shift depends on the array length and the index, and the byte cast wraps it
                // modulo 256. For example, with length 60 the byte at index 1 is shifted by 38.
                // Decrypt subtracts the same amount, because the length is unchanged.
                bytes[i] += (byte)(bytes.Length - 50 + (i + 27) * i);
            }
            return bytes;
        }

        public static byte[] Decrypt(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] -= (byte)(bytes.Length - 50 + (i + 27 )* i );
            }
            return bytes;
        }

        
    }
}
