/*
 * Checks an RSA signature over the SHA-256 hash of some data, using a public key given as a base64
 * string. GetPublicKey decodes that string and walks its bytes with a BinaryReader, checking fixed
 * header values and a 15-byte prefix and skipping length bytes. It then reads the modulus and
 * exponent into an RSACryptoServiceProvider. Any header that does not match makes it return null,
 * and CompareBytearrays performs the prefix comparison.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PM.Utils;

namespace PM.Utils
{
	public class PMSecurityUtils 
	{
        public static string GetPubKey()
        {
            return string.Empty;
        }
        
        public static bool VerifyRSADataWithSHA256(byte[] data, byte[] signature, string pubKey)
        {
            var rsa = GetPublicKey(pubKey);
            // "SHA256" names the hash applied to data before it is checked against signature; a
            // mismatch gives false rather than an exception.
            return rsa.VerifyData(data, "SHA256", signature);
        }
        
        private static bool CompareBytearrays(byte[] a, byte[] b)
        {
            // Checking the lengths first keeps every b[i] access within range.
            if (a.Length != b.Length)
                return false;

            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i])
                    return false;

                i++;
            }
            return true;
        }
        
        private static RSACryptoServiceProvider GetPublicKey(string publicKeyString)
        {
            byte[] SeqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seq = new byte[15];
            // Convert.FromBase64String throws FormatException on text that is not valid base64,
            // before any reader is created.
            var x509key = Convert.FromBase64String(publicKeyString);
            int x509size = x509key.Length;

            MemoryStream mem = new MemoryStream(x509key);
            BinaryReader binr = new BinaryReader(mem);
            // The finally block closes the reader and its stream on every exit, including each
            // early null return.
            try
            {
                // BinaryReader reads little-endian, so the first stream byte is the low byte of
                // the constant. Each accepted marker is followed by one or two bytes that are
                // skipped.
                ushort twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130)
                    binr.ReadByte();
                else if (twobytes == 0x8230)
                    binr.ReadInt16();
                else
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 1");
                    return null; 
                }

                // The next 15 bytes must equal SeqOID exactly; a short read at the end of the
                // stream fails the length check.
                seq = binr.ReadBytes(15);
                if (!CompareBytearrays(seq, SeqOID))
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 1.5");
                    return null;
                }
                    

                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8103)
                    binr.ReadByte();
                else if (twobytes == 0x8203)
                    binr.ReadInt16();
                else
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 2");
                    return null; 
                }

                // A single zero byte must follow at this point, otherwise parsing stops.
                byte bt = binr.ReadByte();
                if (bt != 0x00)
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 3");
                    return null;
                }
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130)
                    binr.ReadByte();
                else if (twobytes == 0x8230)
                    binr.ReadInt16();
                else
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 4");
                    return null; 
                }

                twobytes = binr.ReadUInt16();
                byte lowbyte = 0x00;
                byte highbyte = 0x00;

                if (twobytes == 0x8102)
                    highbyte = binr.ReadByte();
                else if (twobytes == 0x8202)
                {
                    lowbyte = binr.ReadByte();
                    highbyte = binr.ReadByte();
                }
                else
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 5");
                    return null; 
                }
                
                // The two length bytes are placed low-first for BitConverter, which on
                // little-endian platforms yields highbyte + 256 × lowbyte. For example, the
                // two-byte branch reading 0x01 and then 0x01 gives 257.
                byte[] modint = { highbyte, lowbyte, 0x00, 0x00 };
                int modsize = BitConverter.ToInt32(modint, 0);

                // A leading zero byte before the modulus is consumed and removed from the count,
                // so 257 in that example becomes 256 modulus bytes.
                if (binr.PeekChar() == 0x00)
                {
                    binr.ReadByte();
                    modsize -= 1;
                }

                byte[] modulus = binr.ReadBytes(modsize);
                // A 0x02 byte must come between the modulus and the one-byte exponent length.
                if (binr.ReadByte() != 0x02)
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("RSACryptoServiceProvider GetPublicKey 6");
                    return null;
                }

                int expbytes = (int)binr.ReadByte();
                byte[] exponent = binr.ReadBytes(expbytes);

                // Only Modulus and Exponent are set, so the imported key holds public parameters
                // only.
                var rsa = new RSACryptoServiceProvider();
                RSAParameters rsaKeyInfo = new RSAParameters
                {
                    Modulus = modulus,
                    Exponent = exponent
                };
                rsa.ImportParameters(rsaKeyInfo);

                return rsa;
            }
            finally
            {
                binr.Close();
            }
        }	
	}
}
