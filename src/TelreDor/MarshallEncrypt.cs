using System;

namespace TelreDor
{
    /// <summary>
    /// Stateful XOR over 4-byte segments. The key bytes and m_nCurrentChunk change after every
    /// segment, so one instance handles one stream in order. Encoding and decoding each need a
    /// fresh instance built from the same key.
    /// </summary>
    class MarshallEncrypt
    {
        int m_nCurrentChunk = 0;
        byte[] m_oKeyBytes = new byte[16];

        /// <summary>
        /// The key must be at most 16 bytes or CopyTo throws. It is copied, so later changes to the
        /// caller's array have no effect.
        /// </summary>
        public MarshallEncrypt( byte[] oKeyBytes )
        {
            oKeyBytes.CopyTo( m_oKeyBytes, 0 );
        }

        #region Private Methods

        /// <summary>
        /// 32-bit FNV-1a over the chunk, returned in machine byte order by BitConverter. Both ends
        /// must share endianness.
        /// </summary>
        byte[] FNV_Hash(byte[] oChunk)
        {
            const uint offset = 2166136261;
            const uint prime = 16777619;

            uint hash32 = offset;

            for (int i = 0; i < oChunk.Length; ++i)
            {
                // XOR our byte with the byte in our hash
                hash32 = unchecked(hash32 ^ oChunk[i]);

                // Multiply by the magic number
                hash32 = unchecked(hash32 * prime);
            }

            return BitConverter.GetBytes(hash32);
        }

        /// <summary>
        /// FNV-1a over the four bytes of nChunk.
        /// </summary>
        int FNV_Hash(int nChunk)
        {
            const uint offset = 2166136261;
            const uint prime = 16777619;

            uint hash32 = offset;

            byte[] oChunk = BitConverter.GetBytes(nChunk);
            for (int i = 0; i < oChunk.Length; ++i)
            {
                // XOR our byte with the byte in our hash
                hash32 = unchecked(hash32 ^ oChunk[i]);

                // Multiply by the magic number
                hash32 = unchecked(hash32 * prime);
            }

            return unchecked((int)hash32);
        }

        /// <summary>
        /// oChunk is replaced by its 4-byte hash, so the caller's array is untouched. Each hash
        /// byte is XORed into four key positions: i, i+4, i+8 and i+12.
        /// </summary>
        void RecodeKey(byte[] oChunk)
        {
            oChunk = FNV_Hash(oChunk);
            int nIdx = 0;

            // Cycle through our chunk and xor it into our key
            for (int i = 0; i < 16; ++i)
            {
                m_oKeyBytes[i] = (byte)(m_oKeyBytes[i] ^ oChunk[ (nIdx++)%oChunk.Length ]);
            }
        }

        void EncodeChunk(byte[] oChunk)
        {
            // Hashed before the XOR, so the counter advances by the plaintext hash. This matches
            // DecodeChunk, which hashes after undoing the XOR.
            int nNextChunk = BitConverter.ToInt32( FNV_Hash( oChunk ), 0 );

            byte[] hash = FNV_Hash(m_oKeyBytes);
            int hashKey = FNV_Hash(m_nCurrentChunk);

            for (int j = 0; j < 4; ++j)
            {
                // The byte cast keeps only the low byte of hashKey, so all four bytes get the same
                // counter byte.
                oChunk[j] ^= (byte)(hash[j] ^ hashKey);
            }

            // Add our hashed chunk to our current chunk
            m_nCurrentChunk += nNextChunk;
        }

        void DecodeChunk(byte[] oChunk)
        {
         
            byte[] hash = FNV_Hash(m_oKeyBytes);
            int hashKey = FNV_Hash(m_nCurrentChunk);

            for (int j = 0; j < 4; ++j)
            {
                oChunk[j] ^= (byte)(hash[j] ^ hashKey);
            }

            // Yup, decode the bytes first, hash them, than add the hash to the prev entry in a chunk.
            m_nCurrentChunk += BitConverter.ToInt32(FNV_Hash(oChunk), 0);

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Length must be a multiple of 4. A trailing partial segment makes BlockCopy throw after
        /// earlier segments were already encoded in place.
        /// </summary>
        public void EncodeBytes(byte[] oInStream)
        {
            // Encode 4-byte segments
            for (int i = 0; i < oInStream.Length; i += 4)
            {
                byte[] utfChunk = new byte[4];
                System.Buffer.BlockCopy(oInStream, i, utfChunk, 0, 4);

                EncodeChunk(utfChunk);

                // utfChunk now holds ciphertext, so the key is re-derived from it, just as
                // DecodeBytes does.
                System.Buffer.BlockCopy(utfChunk, 0, oInStream, i, 4);

                // Re-Key the comparison pool
                RecodeKey(utfChunk);
            }         
        }

     

        /// <summary>
        /// Same length rule as EncodeBytes.
        /// </summary>
        public void DecodeBytes(byte[] oInStream)
        {
            // Decode 4-byte segments
            for (int i = 0; i < oInStream.Length; i += 4)
            {
                byte[] utfChunk = new byte[4];
                System.Buffer.BlockCopy(oInStream, i, utfChunk, 0, 4);


                // Keeps the ciphertext because DecodeChunk overwrites utfChunk, and the key must
                // be re-derived from ciphertext to stay in step with EncodeBytes.
                byte[] utfEncChunk = new byte[4];
                utfChunk.CopyTo(utfEncChunk,0);

               

                DecodeChunk(utfChunk);


                System.Buffer.BlockCopy(utfChunk, 0, oInStream, i, 4);
                
              
                RecodeKey(utfEncChunk);
            }
        }
 

        #endregion
    }
}
