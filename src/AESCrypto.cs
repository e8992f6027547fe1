/*
 * Encrypts a password string into a Base64 blob with AES-256-CBC and authenticates it with
 * HMAC-SHA256 (encrypt-then-MAC), and reverses that in Decrypt. Both keys are derived with PBKDF2
 * (Rfc2898DeriveBytes) from the callsign, not from the password, each with its own 8-byte random
 * salt stored in the blob. The layout is callsign bytes, key salt, HMAC salt, 16-byte IV,
 * ciphertext, then a 32-byte tag over everything before it. Decrypt must get the same callsign
 * that Encrypt was given, because it uses that callsign to find the salts and to rebuild the keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace eQSLMaster
{
    public static class AESCrypto
    {
        public static readonly int BlockBitSize = 128;
        public static readonly int KeyBitSize = 256;

        /// <summary>
        /// 64 bits gives 8-byte salts; two of them take 16 bytes of the payload.
        /// </summary>
        public static readonly int SaltBitSize = 64;
        public static readonly int Iterations = 10000;

        /// <summary>
        /// For a 5-byte callsign and a 10-byte password the blob is 5 + 16 salt bytes + 16 IV + 16
        /// ciphertext (PKCS7 pads 10 up to 16) + 32 tag = 85 bytes before Base64.
        /// </summary>
        public static string Encrypt(string password, string callsign)
        {
            var plainText = Encoding.UTF8.GetBytes(password);
            var callsignText = Encoding.UTF8.GetBytes(callsign);
            // Room for the callsign bytes followed by both salts.
            var payload = new byte[((SaltBitSize / 8) * 2) + callsignText.Length];

            Array.Copy(callsignText, payload, callsignText.Length);
            int payloadIndex = callsignText.Length;
            byte[] key;
            byte[] nonSecretPayload;

            // Use Rfc2898DeriveBytes to initialize key.
            using (var keyDerivationFunction = new Rfc2898DeriveBytes(callsign, SaltBitSize / 8, Iterations))
            {
                var nonSecretPayloadSalt = keyDerivationFunction.Salt;

                key = keyDerivationFunction.GetBytes(KeyBitSize / 8);

                Array.Copy(nonSecretPayloadSalt, 0, payload, payloadIndex, nonSecretPayloadSalt.Length);
                payloadIndex += nonSecretPayloadSalt.Length;
            }

            byte[] hmacKey;

            // A second derivation with a fresh random salt, so the HMAC key is independent of the
            // encryption key.
            using (var hmacDerivationFunction = new Rfc2898DeriveBytes(callsign, SaltBitSize / 8, Iterations))
            {
                var nonSecretPayloadSalt = hmacDerivationFunction.Salt;

                hmacKey = hmacDerivationFunction.GetBytes(KeyBitSize / 8);

                Array.Copy(nonSecretPayloadSalt, 0, payload, payloadIndex, nonSecretPayloadSalt.Length);
            }

            // Use AesManaged to generate cipherText
            using (var aesManaged = new AesManaged
            {
                KeySize = KeyBitSize,
                BlockSize = BlockBitSize,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            })
            {
                // Generate random IV
                aesManaged.GenerateIV();
                // A new random IV for each call means encrypting the same password twice gives
                // different output.
                var iv = aesManaged.IV;

                byte[] bytesEncrypted;
                // Encrypt plainText
                using (var cryptoTransform = aesManaged.CreateEncryptor(key, iv))
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    using (var binaryWriter = new BinaryWriter(cryptoStream))
                    {
                        binaryWriter.Write(plainText);
                    }

                    // Read after the CryptoStream is disposed, because the final padded block is
                    // only written when that stream is closed.
                    bytesEncrypted = memoryStream.ToArray();
                }

                // Use hmacKey to build hmac object
                using (var hmacSha256 = new HMACSHA256(hmacKey))
                using (var encryptedStream = new MemoryStream())
                using (var binaryWriter = new BinaryWriter(encryptedStream))
                {
                    // Write payload
                    binaryWriter.Write(payload);
                    // Write IV
                    binaryWriter.Write(iv);
                    // Write cipherText
                    binaryWriter.Write(bytesEncrypted);
                    // Get calculated hmac
                    // Write HMAC for EncryptThenMAC
                    binaryWriter.Flush();
                    // Flush first so the tag covers the payload, IV and ciphertext already in the
                    // stream.
                    var hmac = hmacSha256.ComputeHash(encryptedStream.ToArray());
                    binaryWriter.Write(hmac);
                    return Convert.ToBase64String(encryptedStream.ToArray());
                }
            }
        }

        public static string Decrypt(string password, string callsign)
        {
            // Input must be valid Base64, otherwise FromBase64String throws before any check runs.
            var decryptedText = Convert.FromBase64String(password);
            var keySalt = new byte[SaltBitSize / 8];
            var hmacSalt = new byte[SaltBitSize / 8];

            // The leading callsign bytes are skipped, not compared; the salts are read right after
            // them using the callsign's length.
            Array.Copy(decryptedText, callsign.Length, keySalt, 0, keySalt.Length);
            Array.Copy(decryptedText, callsign.Length + keySalt.Length, hmacSalt, 0, hmacSalt.Length);

            byte[] key;
            byte[] hmacKey;
            int payloadLength;

            using (var keyDerivationFunction = new Rfc2898DeriveBytes(callsign, keySalt, Iterations))
            {
                key = keyDerivationFunction.GetBytes(KeyBitSize / 8);
            }

            using (var hmacDerivationFunction = new Rfc2898DeriveBytes(callsign, hmacSalt, Iterations))
            {
                hmacKey = hmacDerivationFunction.GetBytes(KeyBitSize / 8);
            }

            // Offset where the IV starts, e.g. 5 + 8 + 8 = 21 for a 5-character callsign.
            payloadLength = keySalt.Length + hmacSalt.Length + callsign.Length;

            using (var hmacSha256 = new HMACSHA256(hmacKey))
            {
                var sentTag = new byte[hmacSha256.HashSize / 8];
                // Calculate Tag
                var calcTag = hmacSha256.ComputeHash(decryptedText, 0, decryptedText.Length - sentTag.Length);
                var ivLength = (BlockBitSize / 8);

                // if message length is too small just return null
                if (decryptedText.Length < sentTag.Length + payloadLength + ivLength)
                    return null;

                // Grab Sent Tag
                Array.Copy(decryptedText, decryptedText.Length - sentTag.Length, sentTag, 0, sentTag.Length);

                // Compare Tag with constant time comparison
                var compare = 0;
                // XORs and ORs every byte without an early exit, so the loop takes the same time
                // whatever byte differs.
                for (var i = 0; i < sentTag.Length; i++)
                    compare |= sentTag[i] ^ calcTag[i];

                // if message doesn't authenticate return null
                if (compare != 0)
                    return null;

                using (var aesManaged = new AesManaged
                {
                    KeySize = KeyBitSize,
                    BlockSize = BlockBitSize,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                })
                {
                    // The IV follows the payload; the ciphertext lies between the IV and the
                    // trailing tag.
                    var iv = new byte[ivLength];
                    Array.Copy(decryptedText, payloadLength, iv, 0, iv.Length);

                    using (var cryptoTransform = aesManaged.CreateDecryptor(key, iv))
                    using (var plainTextStream = new MemoryStream())
                    {
                        using (var decryptStream = new CryptoStream(plainTextStream, cryptoTransform, CryptoStreamMode.Write))
                        using (var binaryWriter = new BinaryWriter(decryptStream))
                        {
                            // Decrypt Cipher Text from Message
                            binaryWriter.Write(
                              decryptedText,
                              payloadLength + iv.Length,
                              decryptedText.Length - payloadLength - iv.Length - sentTag.Length
                            );
                        }
                        // Return Plain Text
                        return Encoding.UTF8.GetString(plainTextStream.ToArray());
                    }
                }
            }
        }
    }


}
