/*
 * Decrypts a read-only stream whose last 10 bytes are a MAC, handing out plaintext through Read
 * while holding back enough ciphertext that the MAC is never decrypted. Read refills m_encData
 * from the base stream and decrypts 16-byte blocks into m_plain only while at least 26 bytes are
 * buffered. At end of input it decrypts whatever lies beyond the last 10 bytes, then compares
 * those 10 bytes with the decryptor's GetMACDataBytes and throws on a mismatch.
 */
using System;
using System.IO;
using System.Security.Cryptography;

sealed class AuthenticatedDecryptStream : CryptoStream
{
    private Stream baseStream;
    private CipherTransform m_decryptor;
    private byte[] m_encData;
    private int m_encData_start;
    private int m_encData_end;
    /// <summary>
    /// Block size plus MAC length (16 + 10); a full block is decrypted only when this many bytes
    /// are buffered, so the trailing MAC always stays behind.
    /// </summary>
    private int m_macDataLen;
    private byte[] m_plain = new byte[16];
    private int m_plain_start;
    private int m_plain_end;

    public AuthenticatedDecryptStream(Stream baseStream, CipherTransform decryptor, CryptoStreamMode mode)
        : base(baseStream, decryptor, mode)
    {
        this.baseStream = baseStream;
        this.m_decryptor = decryptor;
        this.m_encData = new byte[1024];
        this.m_macDataLen = 26;

        // Checked after the base constructor has already run, so a write-mode stream is built and
        // then rejected.
        if (mode != CryptoStreamMode.Read)
        {
            throw new Exception("Can only read from a decrypt stream");
        }
    }    

    public override int Read(byte[] data, int offset, int length)
    {
        int res = 0;
        int bytesRead, decrypted;
        while (res < length)
        {
            // Hand out plaintext left over from a previous block first
            if (this.m_plain_start < this.m_plain_end)
            {
                int n = Math.Min(this.m_plain_end - this.m_plain_start, length - res);
                Buffer.BlockCopy(this.m_plain, this.m_plain_start, data, offset, n);
                this.m_plain_start += n;
                res += n;
                offset += n;
                continue;
            }
            int bytesAvail = this.m_encData_end - this.m_encData_start;
            // Do we need to move the buffer to get more room
            int minBytesNeeded = this.m_macDataLen - bytesAvail;
            // Shifts the unread bytes to the front when the tail of the 1024-byte buffer cannot
            // hold the bytes still needed to reach 26.
            if ((this.m_encData.Length - this.m_encData_end) < minBytesNeeded)
            {
                // Move the whole encrypted block to the front of the array
                for (int i = this.m_encData_start, j = 0; i < this.m_encData_end; i++, j++)
                {
                    this.m_encData[j] = this.m_encData[i];
                }
                this.m_encData_end -= this.m_encData_start;
                this.m_encData_start = 0;
            }

            bytesRead = this.baseStream.Read(this.m_encData, this.m_encData_end, minBytesNeeded);
            this.m_encData_end += bytesRead;
            bytesAvail = this.m_encData_end - this.m_encData_start;
            // A short read that returned data loops back to keep filling; only a zero-byte read
            // falls through to the end-of-stream handling below.
            if (bytesAvail < this.m_macDataLen && bytesRead > 0)
            {
                continue;
            }

            if (bytesAvail >= this.m_macDataLen)
            {
                // We have enough data to do some decryption
                m_decryptor.TransformBlock(this.m_encData, this.m_encData_start, 16, this.m_plain, 0);
                
                this.m_plain_start = 0;
                this.m_plain_end = 16;
                this.m_encData_start += 16;
                continue;
            }
            // End of stream
            if (bytesAvail > 10)
            {
                // Example: a 45-byte input decrypts two full blocks of 16, then 13 bytes remain at
                // end of input, so 3 are decrypted here and 10 are kept for the MAC check.
                decrypted = bytesAvail - 10;
                this.m_decryptor.TransformBlock(this.m_encData, this.m_encData_start, decrypted, this.m_plain, 0);
                this.m_plain_start = 0;
                this.m_plain_end = decrypted;
                this.m_encData_start += decrypted;
                continue;
            }
            else if (bytesAvail < 10)
            {
                // Fewer than 10 bytes at end of input cannot hold a whole MAC.
                throw new Exception("Unexpected stream length");
            }
            // Check the mac
            byte[] mac = this.m_decryptor.GetMACDataBytes();
            for (int i = 0; i < 10; i++)
            {
                if (mac[i] != this.m_encData[this.m_encData_start + i])
                {
                    throw new Exception("Mac comparison failed");
                }
            }
            break;

        }
        return res;
    }
}
