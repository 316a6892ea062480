/*
 * Writes multichannel float sample buffers as a RIFF/WAVE stream and reads them back. The
 * constructor validates and stores the per-channel arrays. WriteTo derives the block alignment and
 * chunk sizes from the sample format, writes the header, then interleaves one frame at a time
 * through WriteSample, which stores floats directly or scales, rounds and clips them to signed
 * little-endian integers. ReadFrom walks the chunk list, decodes the fmt chunk with ReadFormat and
 * skips unknown chunks and their pad bytes. When it reaches the data chunk it splits the bytes
 * into per-channel floats through BuildChannels and ReadSample, and it reports a premature end of
 * input as an InvalidDataException.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// A small RIFF/WAV container for multichannel sample data.
/// </summary>
internal sealed class WaveFile
{
  /// <summary>
  /// Compared against bytes 28 to 39 of an extensible fmt chunk, which are the last twelve bytes of
  /// its sub-format GUID; the bytes before them hold the encoding tag and a zero word.
  /// </summary>
  private static readonly byte[] s_khronosAmbiGuid = new byte[] { 0x00, 0x00, 0x10, 0x00, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71 };

  private readonly int _sampleRate;
  /// <summary>
  /// One array per channel, all of the same length; the constructor stores the caller's array
  /// itself, so the caller and Channels() share the same buffers.
  /// </summary>
  private readonly float[][] _channels;
  private readonly AudioSampleFormat _format;

  /// <summary>
  /// Rejects null or empty input, a non-positive rate, channels of differing lengths and undefined
  /// format values, so FrameCount can always read channel 0. Zero-length channels are accepted and
  /// give an empty data chunk.
  /// </summary>
  public WaveFile(int sampleRate, float[][] samples, AudioSampleFormat format = AudioSampleFormat.Float32)
  {
    if (samples == null)
    {
      throw new ArgumentNullException(nameof(samples));
    }

    if (sampleRate <= 0)
    {
      throw new ArgumentOutOfRangeException(nameof(sampleRate), sampleRate, "Sample rate must be positive.");
    }

    if (samples.Length == 0)
    {
      throw new ArgumentException("WAV data must contain at least one channel.", nameof(samples));
    }

    foreach (float[] channel in samples)
    {
      if (channel == null || channel.Length != samples[0].Length)
      {
        throw new ArgumentException("WAV channels must be non-null and have the same length.", nameof(samples));
      }
    }

    if (!Enum.IsDefined(typeof(AudioSampleFormat), format))
    {
      throw new ArgumentOutOfRangeException(nameof(format), format, "Unsupported sample format.");
    }

    _sampleRate = sampleRate;
    _channels = samples;
    _format = format;
  }

  public int SampleRate() => _sampleRate;
  public float[][] Channels() => _channels;
  public AudioSampleFormat Format() => _format;
  public int ChannelCount() => Channels().Length;
  /// <summary>
  /// Reads channel 0 because the constructor requires every channel to have the same length.
  /// </summary>
  public int FrameCount() => Channels()[0].Length;

  /// <summary>
  /// Gives the stored width of one sample; the reader also uses it to check the block alignment in
  /// the fmt chunk.
  /// </summary>
  public static int BytesPerSample(AudioSampleFormat format)
  {
    switch (format)
    {
      case AudioSampleFormat.Pcm16:
        return 2;
      case AudioSampleFormat.Pcm24:
        return 3;
      case AudioSampleFormat.Pcm32:
      case AudioSampleFormat.Float32:
        return 4;
      case AudioSampleFormat.Float64:
        return 8;
      default:
        throw new ArgumentOutOfRangeException(nameof(format));
    }
  }

  private static bool IsFloat(AudioSampleFormat format)
  {
    return format == AudioSampleFormat.Float32 || format == AudioSampleFormat.Float64;
  }

  public void Save(string path)
  {
    using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
    {
      WriteTo(stream);
    }
  }

  /// <summary>
  /// Writes a 44-byte header followed by the interleaved frames, and leaves the stream open for the
  /// caller.
  /// </summary>
  public void WriteTo(Stream stream)
  {
    int bytesPerSample = BytesPerSample(Format());
    int blockAlign = ChannelCount() * bytesPerSample;
    // Computed as a long so that a large file cannot overflow before the size check. Example:
    // stereo Pcm24 gives a blockAlign of 6, and 1000 frames give a dataSize of 6000.
    long dataSize = (long)FrameCount() * blockAlign;
    // The RIFF size counts everything after its own field: 4 bytes of form type, 24 bytes of fmt
    // chunk, 8 bytes of data chunk header, the data and an optional pad byte. For the example
    // above that is 36 + 6000 = 6036.
    if (36 + dataSize + (dataSize & 1) > uint.MaxValue)
    {
      throw new InvalidOperationException("WAV data chunk exceeds the RIFF file size limit.");
    }

    using (var writer = new BinaryWriter(stream, Encoding.ASCII, leaveOpen: true))
    {
      writer.Write(Encoding.ASCII.GetBytes("RIFF"));
      writer.Write((uint)(36 + dataSize + (dataSize & 1)));
      writer.Write(Encoding.ASCII.GetBytes("WAVE"));
      writer.Write(Encoding.ASCII.GetBytes("fmt "));
      // Size of the plain fmt chunk body; format tag 3 marks IEEE float and tag 1 marks integer
      // PCM.
      writer.Write(16);
      writer.Write(IsFloat(Format()) ? (ushort)3 : (ushort)1);
      writer.Write((ushort)ChannelCount());
      writer.Write(SampleRate());
      writer.Write(SampleRate() * blockAlign);
      writer.Write((ushort)blockAlign);
      writer.Write((ushort)(bytesPerSample * 8));
      writer.Write(Encoding.ASCII.GetBytes("data"));
      writer.Write((uint)dataSize);

      // One buffer for a whole frame is reused: it is filled channel by channel and written with a
      // single call.
      var frame = new byte[blockAlign];
      for (int sample = 0; sample < FrameCount(); sample++)
      {
        for (int channel = 0; channel < ChannelCount(); channel++)
        {
          WriteSample(Channels()[channel][sample], frame.AsSpan(channel * bytesPerSample, bytesPerSample));
        }

        writer.Write(frame);
      }

      // RIFF chunks are padded to an even length; the pad byte counts toward the RIFF size but not
      // toward the data size.
      if ((dataSize & 1) != 0)
      {
        writer.Write((byte)0);
      }
    }
  }

  /// <summary>
  /// For integer formats the bit depth comes from the destination length of 2, 3 or 4 bytes.
  /// Example for Pcm16: max is 32768, so 0.5 becomes 16384, 1.0 rounds to 32768 and is clipped to
  /// 32767, -1.0 stays -32768, and NaN becomes 0. The bytes are written low byte first by shifting
  /// the 64-bit value.
  /// </summary>
  private void WriteSample(float value, Span<byte> destination)
  {
    switch (Format())
    {
      case AudioSampleFormat.Float32:
        BitConverter.TryWriteBytes(destination, value);
        break;
      case AudioSampleFormat.Float64:
        BitConverter.TryWriteBytes(destination, (double)value);
        break;
      default:
        int bits = destination.Length * 8;
        double max = Math.Pow(2, bits - 1);
        double rounded = Math.Round((double)value * max, MidpointRounding.AwayFromZero);
        double clipped = Math.Clamp(double.IsNaN(rounded) ? 0.0 : rounded, -max, max - 1.0);
        var sample = (long)clipped;
        for (int index = 0; index < destination.Length; index++)
        {
          destination[index] = unchecked((byte)(sample >> (index * 8)));
        }
        break;
    }
  }

  /// <summary>
  /// FileShare.ReadWrite lets the file be opened while another handle has it open for writing.
  /// </summary>
  public static WaveFile Load(string path)
  {
    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
    {
      return ReadFrom(stream);
    }
  }

  /// <summary>
  /// Reads chunk by chunk and returns as soon as the data chunk is decoded, so chunks after it are
  /// never read. The RIFF size field is read and ignored, and a later fmt chunk replaces an earlier
  /// one. An end of stream anywhere, including one raised by ReadBounded or SkipChunkContents,
  /// becomes an InvalidDataException.
  /// </summary>
  public static WaveFile ReadFrom(Stream stream)
  {
    using (var reader = new BinaryReader(stream, Encoding.ASCII, leaveOpen: true))
    {
      try
      {
        if (ReadTag(reader) != "RIFF")
        {
          throw CorruptWav("Missing RIFF header.");
        }

        reader.ReadUInt32();
        if (ReadTag(reader) != "WAVE")
        {
          throw CorruptWav("Missing WAVE form type.");
        }

        AudioSampleFormat? format = null;
        int channels = 0, sampleRate = 0, blockAlign = 0;
        while (true)
        {
          string tag = ReadTag(reader);
          uint size = reader.ReadUInt32();
          if (tag == "fmt ")
          {
            // ReadFormat reads the first 16 bytes at fixed offsets without checking the length.
            if (size < 16)
            {
              throw CorruptWav("The fmt chunk is too short.");
            }

            var (chunkFormat, chunkChannels, chunkSampleRate, chunkBlockAlign) = ReadFormat(ReadBounded(reader, size));
            format = chunkFormat;
            channels = chunkChannels;
            sampleRate = chunkSampleRate;
            blockAlign = chunkBlockAlign;
            // Consumes the pad byte after an odd-sized chunk so the next tag is read from the
            // right offset.
            SkipPadding(reader, size);
            continue;
          }

          if (tag == "data")
          {
            if (!format.HasValue)
            {
              throw CorruptWav("The data chunk appeared before fmt.");
            }

            // blockAlign cannot be zero here, because ReadFormat requires at least one channel and
            // blockAlign equal to channels times bytes per sample. Example: with a blockAlign of
            // 4, a 10-byte data chunk is rejected.
            if (size % blockAlign != 0)
            {
              throw CorruptWav("The data chunk is not aligned to sample frames.");
            }

            var data = ReadBounded(reader, size);
            var wav = new WaveFile(sampleRate, BuildChannels(data, format.Value, channels), format.Value);
            return wav;
          }

          SkipChunkContents(reader, size);
          SkipPadding(reader, size);
        }
      }
      catch (EndOfStreamException)
      {
        throw CorruptWav(StringDecoder.GetString(1409901715));
      }
    }
  }

  private static string ReadTag(BinaryReader reader)
  {
    return Encoding.ASCII.GetString(ReadBounded(reader, 4));
  }

  /// <summary>
  /// Returns exactly size bytes or throws EndOfStreamException; sizes above int.MaxValue are
  /// rejected as corrupt because ReadBytes takes an int.
  /// </summary>
  private static byte[] ReadBounded(BinaryReader reader, uint size)
  {
    if (size > int.MaxValue)
    {
      throw CorruptWav("The chunk size exceeds signed integer range.");
    }

    var bytes = reader.ReadBytes((int)size);
    if (bytes.Length != size)
    {
      throw new EndOfStreamException();
    }

    return bytes;
  }

  /// <summary>
  /// On a seekable stream the remaining length is checked first, so a chunk that runs past the end
  /// is reported as end of stream; on other streams the bytes are read and discarded.
  /// </summary>
  private static void SkipChunkContents(BinaryReader reader, uint size)
  {
    Stream stream = reader.BaseStream;
    if (stream.CanSeek)
    {
      if (stream.Position + size > stream.Length)
      {
        throw new EndOfStreamException();
      }

      stream.Seek(size, SeekOrigin.Current);
    }
    else
    {
      ReadBounded(reader, size);
    }
  }

  private static void SkipPadding(BinaryReader reader, uint size)
  {
    if ((size & 1) != 0)
    {
      reader.BaseStream.ReadByte();
    }
  }

  /// <summary>
  /// Reads the format tag, channel count, sample rate, block alignment and bit depth from offsets
  /// 0, 2, 4, 12 and 14. For the extensible tag 0xFFFE the encoding comes from offset 24, the start
  /// of the sub-format GUID. This happens only after checking that the extension size at offset 16
  /// is at least 22 and that the rest of the GUID matches s_khronosAmbiGuid.
  /// </summary>
  private static (AudioSampleFormat Format, int Channels, int SampleRate, int BlockAlign) ReadFormat(byte[] bytes)
  {
    int encoding = BitConverter.ToUInt16(bytes, 0);
    int channels = BitConverter.ToUInt16(bytes, 2);
    int sampleRate = BitConverter.ToInt32(bytes, 4);
    int blockAlign = BitConverter.ToUInt16(bytes, 12);
    int bits = BitConverter.ToUInt16(bytes, 14);
    if (encoding == 0xFFFE)
    {
      if (bytes.Length < 40 || BitConverter.ToUInt16(bytes, 16) < 22)
      {
        throw CorruptWav("WAVE_FORMAT_EXTENSIBLE data is too short.");
      }

      if (!bytes.AsSpan(28, 12).SequenceEqual(s_khronosAmbiGuid) || BitConverter.ToUInt16(bytes, 26) != 0)
      {
        throw CorruptWav("WAVE_FORMAT_EXTENSIBLE is only supported for the Khronos AmbiX sub-format GUID.");
      }

      encoding = BitConverter.ToUInt16(bytes, 24);
    }

    AudioSampleFormat format;
    // Accepts tag 1 only with 16, 24 or 32 bits and tag 3 only with 32 or 64 bits; other depths
    // for those tags, and every other tag, throw.
    switch (encoding)
    {
      case 1 when bits == 16:
        format = AudioSampleFormat.Pcm16;
        break;
      case 1 when bits == 24:
        format = AudioSampleFormat.Pcm24;
        break;
      case 1 when bits == 32:
        format = AudioSampleFormat.Pcm32;
        break;
      case 3 when bits == 32:
        format = AudioSampleFormat.Float32;
        break;
      case 3 when bits == 64:
        format = AudioSampleFormat.Float64;
        break;
      case 1:
      case 3:
        throw CorruptWav(StringDecoder.GetString(1409902363) + bits + StringDecoder.GetString(1409902395));
      default:
        throw CorruptWav("Unsupported WAV encoding " + encoding.ToString(StringDecoder.GetString(1409902438)));
    }

    if (channels == 0)
    {
      throw CorruptWav("WAV must contain at least one channel.");
    }

    if (sampleRate <= 0)
    {
      throw CorruptWav("WAV sample rate must be positive.");
    }

    // Example: two channels of Pcm24 require a blockAlign of 6, so 24-bit samples stored in 4-byte
    // slots are rejected.
    if (blockAlign != channels * BytesPerSample(format))
    {
      throw CorruptWav($"Unexpected block alignment {blockAlign}. Expected {channels} channels of {bits}-bit samples.");
    }

    return (format, channels, sampleRate, blockAlign);
  }

  /// <summary>
  /// ReadFrom has already checked that the data length is a multiple of the frame size, so the
  /// frame count divides exactly. The offset advances one sample at a time across the channels of
  /// each frame.
  /// </summary>
  private static float[][] BuildChannels(byte[] data, AudioSampleFormat format, int channelCount)
  {
    int bytesPerSample = BytesPerSample(format);
    int frames = data.Length / (bytesPerSample * channelCount);
    var channels = new float[channelCount][];
    for (int channel = 0; channel < channelCount; channel++)
    {
      channels[channel] = new float[frames];
    }

    int offset = 0;
    for (int frame = 0; frame < frames; frame++)
    {
      for (int channel = 0; channel < channelCount; channel++)
      {
        channels[channel][frame] = ReadSample(data, offset, format);
        offset += bytesPerSample;
      }
    }

    return channels;
  }

  private static float ReadSample(byte[] data, int offset, AudioSampleFormat format)
  {
    switch (format)
    {
      case AudioSampleFormat.Pcm16:
        // Integer samples are divided by 2^(bits-1), so the most negative value maps to exactly
        // -1.0, matching the scaling in WriteSample.
        return BitConverter.ToInt16(data, offset) / 32768.0f;
      case AudioSampleFormat.Pcm24:
        // Assembles three little-endian bytes, then shifts left and arithmetically right by 8 to
        // extend the sign from bit 23. Example: FF FF FF gives 0xFFFFFF, then 0xFFFFFF00, then -1,
        // so the result is -1/8388608.
        int signed24 = (data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16) << 8 >> 8;
        return signed24 / 8388608.0f;
      case AudioSampleFormat.Pcm32:
        // Divided in double because a float cannot hold every 32-bit integer exactly.
        return (float)(BitConverter.ToInt32(data, offset) / 2147483648.0);
      case AudioSampleFormat.Float32:
        return BitConverter.ToSingle(data, offset);
      case AudioSampleFormat.Float64:
        return (float)BitConverter.ToDouble(data, offset);
      default:
        throw new ArgumentOutOfRangeException(nameof(format));
    }
  }

  /// <summary>
  /// Returns the exception instead of throwing it, so callers write throw CorruptWav(...) and the
  /// compiler sees that the branch ends.
  /// </summary>
  private static InvalidDataException CorruptWav(string message)
  {
    return new InvalidDataException("The WAV input is corrupt: " + message + StringDecoder.GetString(1410061836));
  }
}
