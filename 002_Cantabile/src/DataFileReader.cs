/*
 * Turns the bytes of a Standard MIDI File into an EncodedValue tree that holds the header's format
 * and timebase and one ClipCollection per MTrk chunk. Parse checks the MThd header, then walks
 * every chunk in order. It decodes MTrk chunks with LoadChunk and skips chunks of any other type.
 * All reads in a track are bounded by that chunk's end through ReadByte, ReadBytes and
 * ReadVariableLengthValue. Any malformed input raises InvalidDataException and never returns a
 * partial result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cantabile;

internal static class DataFileReader
{
    public static EncodedValue LoadFile(string path)
    {
        return Parse(File.ReadAllBytes(path));
    }

    /// <summary>
    /// Copies the whole stream into memory first, because Parse needs one contiguous array. The
    /// finally block disposes the buffer even when parsing throws.
    /// </summary>
    public static EncodedValue LoadStream(Stream stream)
    {
        var ms = new MemoryStream();
        try
        {
            stream.CopyTo(ms);
            return Parse(ms.ToArray());
        }
        finally
        {
            ms.Dispose();
        }
    }

    /// <summary>
    /// Reads the header fields at pos, pos+2 and pos+4, relative to the header's data, so a longer
    /// MThd chunk is accepted. Its extra bytes are skipped by jumping to afterHeader.
    /// </summary>
    public static EncodedValue Parse(byte[] data)
    {
        // Header

        int pos = 0;
        var header = ReadChunkHeader(data, ref pos);
        string type = header.name;
        int chunkLen = header.dataSizeInBytes;
        if (type != "MThd")
            throw new InvalidDataException("not a MIDI file");

        if (chunkLen < 6)
            throw new InvalidDataException(string.Format("malformed MIDI file (chunk len {0} < 6)", chunkLen));

        int afterHeader = ComputeChunkEndPos(data, pos, chunkLen, "MThd");

        int format = ReadWord(data, pos);
        int ntracks = ReadWord(data, pos + 2);
        int timebase = ReadWord(data, pos + 4);

        if (format > 2)
            throw new InvalidDataException(string.Format("Unknown MIDI file format {0}", format));

        // A timebase of 0 is rejected here. Any other value, such as 480, is stored as-is.
        if (timebase == 0)
            throw new InvalidDataException("SMPTE timebases are not supported.");

        pos = afterHeader;

        // Scan all chunks
        var tracks = new List<ClipCollection>();
        // Chunks are read back to back until the data runs out. ComputeChunkEndPos has already
        // checked that each chunk fits, so pos never passes data.Length.
        while (pos < data.Length)
        {
            // Process chunk
            var chunkHeader = ReadChunkHeader(data, ref pos);
            string chunkType = chunkHeader.name;
            int chunkSizeInBytes = chunkHeader.dataSizeInBytes;

            int chunkEnd = ComputeChunkEndPos(data, pos, chunkSizeInBytes, chunkType);
            if (chunkType == "MTrk")
                tracks.Add(LoadChunk(data, pos, chunkEnd, tracks.Count));
            pos = chunkEnd;
        }

        // Only a shortfall is an error. Extra MTrk chunks beyond ntracks are kept.
        if (tracks.Count < ntracks)
            throw new InvalidDataException(string.Format("Corrupt MIDI file, header indicates {0} tracks but chunks found at {1}", ntracks, tracks.Count));

        // Done
        var smf = new EncodedValue();
        smf.SetPrimaryWord(format);
        smf.SetDataWord(timebase);
        smf.SetChildItems(tracks);
        return smf;
    }

    /// <summary>
    /// Decodes one track's events between pos and end. It keeps the absolute tick time by summing
    /// each delta. It also tracks the running status byte and whether an end-of-track meta event
    /// has been seen.
    /// </summary>
    static ClipCollection LoadChunk(byte[] data, int pos, int end, int trackNumber)
    {
        var events = new List<Song2>();

        // Read the events
        long time = 0;
        byte running_code = 0;
        bool closed = false;
        while (pos < end)
        {
            if (closed)
                throw new InvalidDataException(string.Format("MIDI file track {0} contains data after last message at {1}", trackNumber, pos));

            // Variable length time
            long t = ReadVariableLengthValue(data, ref pos, end, trackNumber);
            time += t;

            // The event itself
            byte event_type = ReadByte(data, ref pos, end, trackNumber);
            // A byte below 128 is data under running status. The position steps back one byte so
            // that it is read again as the first data byte, and the last channel status stands in
            // for it. For example, 90 3C 40 followed by 3C 00 gives two events with status 0x90.
            if (event_type < 128)
            {
                if (running_code == 0)
                    throw new InvalidDataException(string.Format("unexpected MIDI event {0:X00} on track {1} at {2}", event_type, trackNumber, pos - 1));
                pos -= 1;
                event_type = running_code;
            }

            if (event_type < 240)
            {
                // Channel message - record running code
                running_code = event_type;

                // Normal channel message
                byte hi = (byte)(event_type & 0xF0);
                // Status groups 0xC0 and 0xD0 carry one data byte, and every other channel group
                // carries two.
                int len = hi is 0xC0 or 0xD0 ? 1 : 2;
                byte[] rest = ReadBytes(data, ref pos, end, len, trackNumber);

                var ev = new Song2();
                ev.SetStartTick(time);
                ev.SetEndTick(t);
                ev.SetStatusByte(event_type);
                ev.SetData(rest);
                events.Add(ev);
            }
            else if (event_type is 0xF0 or 0xF7)
            {
                // Sysex
                running_code = 0;
                int ll = (int)ReadVariableLengthValue(data, ref pos, end, trackNumber);

                var ev = new Song2();
                ev.SetStartTick(time);
                ev.SetEndTick(t);
                ev.SetStatusByte(event_type);
                ev.SetData(ReadBytes(data, ref pos, end, ll, trackNumber));
                events.Add(ev);
            }
            else if (event_type == 0xFF)
            {
                // Meta event
                running_code = 0;

                byte meta_type = ReadByte(data, ref pos, end, trackNumber);
                int ll = (int)ReadVariableLengthValue(data, ref pos, end, trackNumber);

                var me = new Song2();
                me.SetStartTick(time);
                me.SetEndTick(t);
                me.SetStatusByte(event_type);
                me.SetMetaType(meta_type);
                me.SetData(ReadBytes(data, ref pos, end, ll, trackNumber));
                events.Add(me);
                // After end-of-track, the check at the top of the loop rejects any further bytes
                // in the chunk.
                closed = me.IsEndOfTrack();
            }
            else
            {
                throw new InvalidDataException(string.Format("unknown MIDI event {0:X00} on track {1} at {2}", event_type, trackNumber, pos-1));
            }
        }

        if (!closed)
        {
            throw new InvalidDataException(string.Format("MIDI file track {0} is missing end of track marker", trackNumber));
        }

        var track = new ClipCollection();
        track.SetItems(events);
        return track;
    }

    // Read the first 4 chars/bytes of a MIDI file chunk
    static (string name, int dataSizeInBytes) ReadChunkHeader(byte[] data, ref int pos)
    {
        // Needs 8 bytes: a 4-character ASCII type and a big-endian 32-bit length. For example, 00
        // 00 00 06 gives 6.
        if (pos + 8 > data.Length)
            throw new InvalidDataException(string.Format("corrupt MIDI chunk at {0}", pos));

        string type = Encoding.ASCII.GetString(data, pos, 4);
        uint len = ((uint)data[pos + 4] << 24) + ((uint)data[pos + 5] << 16) + ((uint)data[pos + 6] << 8) + data[pos + 7];
        pos = pos + 8;

        // Lengths above Int32.MaxValue cannot index an array, so they are rejected before the
        // cast.
        if (len > Int32.MaxValue)
            throw new InvalidDataException(string.Format("{0} chunk is impossibly long {1} bytes", type, len));

        return (type, (int)len);
    }

    // Compute where the current chunk should end
    static int ComputeChunkEndPos(byte[] data, int pos, int lenInBytes, string type)
    {
        // The sum is done in long so that a large length cannot overflow int and slip past the
        // bounds check. The message's pos - 8 points back at the chunk header.
        if ((long)pos + lenInBytes > data.Length)
            throw new InvalidDataException(string.Format("{0} chunk at {1} of length {2} bytes is not complete, only {3} available", type, pos - 8, lenInBytes, data.Length - pos));
        return pos + lenInBytes;
    }

    /// <summary>
    /// Big-endian 16-bit value. For example, bytes 01 E0 give 480. The caller has already checked
    /// that the header holds 6 bytes.
    /// </summary>
    static int ReadWord(byte[] data, int pos)
    {
        return (data[pos] << 8) + data[pos + 1];
    }

    // Read a variable length quantity
    static long ReadVariableLengthValue(byte[] data, ref int pos, int end, int track)
    {
        long res = 0;
        for (int i = 0; i < 4; i++)
        {
            byte b = ReadByte(data, ref pos, end, track);
            res = (res << 7) | (b & 0x7F);
            if ((b & 0x80) == 0)
                return res;
        }

        throw new InvalidDataException(string.Format("malformed variable length value in MIDI file track {0} at {1}", track, pos - 4));
    }

    static byte ReadByte(byte[] data, ref int pos, int end, int track)
    {
        if (pos >= end)
            throw new InvalidDataException(string.Format("Unexpected end of MIDI track {0} data at {1}, not enough data for final message.", track, pos));

        return data[pos++];
    }

    static byte[] ReadBytes(byte[] data, ref int pos, int end, int len, int track)
    {
        // Negative lengths are rejected too, since a length read as a variable-length value is
        // cast to int by its caller.
        if ((len < 0) || (pos + len > end))
            throw new InvalidDataException(string.Format("unexpected end of MIDI file track {0} at {1}, wanted {2} bytes", track, pos, len));

        var bytes = data.AsSpan(pos, len).ToArray();
        pos += len;
        return bytes;
    }
}
