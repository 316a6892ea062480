/*
 * Describes one audio signal by kind, sample count, amplitude, frequency and source path.
 * ParseSpec checks a dictionary against a per-kind whitelist of keys and builds an instance from
 * it. Render turns the Dc, Silence and Sine kinds into float buffers and throws for Wav.
 * LoadAudioData and ScaleChannels load a wave file, check it against the output rate, channel
 * count and length limit, and scale every sample by a volume. Equality, hashing, cloning,
 * deconstruction and the text dump all read the same five fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Topten.JsonKit;

sealed class SignalSpec : IEquatable<SignalSpec>
{
    /// <summary>
    /// Setters can change every field, and Equals and GetHashCode read all of them, so a spec's
    /// hash changes if it is edited after being used as a dictionary key.
    /// </summary>
    WaveKind _Kind;
    /// <summary>
    /// ParseSpec leaves this at 0 for Wav and otherwise holds it to 1..480000.
    /// </summary>
    int _SampleCount;
    /// <summary>
    /// After parsing this is 0 for Silence, defaults to 1.0 for Wav when the key is absent, and is
    /// required for Dc and Sine.
    /// </summary>
    float _Amplitude;
    /// <summary>
    /// ParseSpec sets this only for Sine, where it is strictly positive; other kinds keep 0.
    /// </summary>
    double _Frequency;
    /// <summary>
    /// ParseSpec sets this only for Wav; other kinds leave it null.
    /// </summary>
    string _SourcePath;

    public SignalSpec(WaveKind type, int length, float amplitude, double frequency, string filename)
    {
        _Kind = type;
        _SampleCount = length;
        _Amplitude = amplitude;
        _Frequency = frequency;
        _SourcePath = filename;
    }

    /// <summary>
    /// Used only by Clone, it copies every field one by one, so the copy can be changed through its
    /// setters without affecting the source.
    /// </summary>
    private SignalSpec(SignalSpec src)
    {
        _Kind = src._Kind;
        _SampleCount = src._SampleCount;
        _Amplitude = src._Amplitude;
        _Frequency = src._Frequency;
        _SourcePath = src._SourcePath;
    }

    /// <summary>
    /// Lists the allowed keys per kind. Each array starts with the same key that ParseSpec reads as
    /// the type. A defined WaveKind with no entry here would make the indexer in ParseSpec throw
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<WaveKind, string[]> MetronomeSoundProperties = new Dictionary<WaveKind, string[]>()
    {
        { WaveKind.Dc, new[] { StringDecoder.GetString(1410066220), StringDecoder.GetString(1409897743), StringDecoder.GetString(1409897267) } },
        { WaveKind.Sine, new[] { StringDecoder.GetString(1410066220), StringDecoder.GetString(1409897743), StringDecoder.GetString(1409897755), StringDecoder.GetString(1409897267) } },
        { WaveKind.Silence, new[] { StringDecoder.GetString(1410066220), StringDecoder.GetString(1409897267) } },
        { WaveKind.Wav, new[] { StringDecoder.GetString(1410066220), StringDecoder.GetString(1409897771), StringDecoder.GetString(1409897743) } },
    };

    /// <summary>
    /// Because the class is sealed this is always typeof(SignalSpec), so the contract comparison in
    /// Equals never separates two SignalSpec instances.
    /// </summary>
    private Type EqualityContract => typeof(SignalSpec);

    public WaveKind GetKind()
    {
        return _Kind;
    }

    public void SetKind(WaveKind value)
    {
        _Kind = value;
    }

    public int GetSampleCount()
    {
        return _SampleCount;
    }

    public void SetSampleCount(int value)
    {
        _SampleCount = value;
    }

    public float GetAmplitude()
    {
        return _Amplitude;
    }

    public void SetAmplitude(float value)
    {
        _Amplitude = value;
    }

    public double GetFrequency()
    {
        return _Frequency;
    }

    public void SetFrequency(double value)
    {
        _Frequency = value;
    }

    public string GetSourcePath()
    {
        return _SourcePath;
    }

    public void SetSourcePath(string value)
    {
        _SourcePath = value;
    }

    public static SignalSpec ParseSpec(string sPath, Object vRoot)
    {
        // Root must be a dictionary
        IDictionary<string, Object> vDict = vRoot as IDictionary<string, Object>;
        if (vDict == null)
        {
            throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897776) + ParameterChecks.DescribeValue(vRoot) + StringDecoder.GetString(1410061852));
        }

        // Get pattern type
        object GetProperty(string prop) => vDict.TryGetValue(prop, out var value) ? value : null;

        // The type value must be a string naming a defined WaveKind, matched case-insensitively. A
        // missing key gives null and fails the pattern. The int.TryParse test rejects numeric
        // strings such as "1", which Enum.TryParse would otherwise accept. IsDefined rejects
        // values that match no single member.
        if (!(GetProperty(StringDecoder.GetString(1410066220)) is string sType) || !Enum.TryParse(sType, true, out WaveKind sndType) || !Enum.IsDefined(sndType) || int.TryParse(sType, out _))
        {
            throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897853) + ParameterChecks.DescribeValue(GetProperty(StringDecoder.GetString(1410066220))) + StringDecoder.GetString(1410061852));
        }

        // Check for unsupported properties
        var unsupportedProperty = vDict.Keys.FirstOrDefault(x => !MetronomeSoundProperties[sndType].Contains(x));
        // FirstOrDefault gives null when every key is allowed, so only the first offending key is
        // reported. Keys are compared case-sensitively by Contains, unlike the type value.
        if (unsupportedProperty != null)
        {
            // The message lists the allowed keys after Skip(1), which leaves out the type key
            // itself.
            throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897919) + sType.ToLowerInvariant() + StringDecoder.GetString(1409897926) + unsupportedProperty + StringDecoder.GetString(1409897953) + string.Join(StringDecoder.GetString(1410061829), MetronomeSoundProperties[sndType].Skip(1)) + StringDecoder.GetString(1410061852));
        }

        // Get amplitude
        var nAmplitude = 0.0f;
        // Silence never reads an amplitude and keeps 0.
        if (sndType != WaveKind.Silence)
        {
            var vAmplitude = GetProperty(StringDecoder.GetString(1409897743));
            // A Wav spec with no amplitude plays at full scale, 1.0. For Dc and Sine, and for a
            // Wav value that is present, the value must pass TryConvertToDouble.
            if (vAmplitude == null && sndType == WaveKind.Wav)
            {
                nAmplitude = 1.0f;
            }
            else
            {
                if (!ParameterChecks.TryConvertToDouble(vAmplitude, out var temp))
                {
                    throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897974) + ParameterChecks.DescribeValue(vAmplitude) + StringDecoder.GetString(1410061852));
                }

                // The double is narrowed to float, so values with more precision than a float are
                // rounded.
                nAmplitude = (float)temp;
            }
        }

        // Get frequency
        var nFreq = 0.0d;
        if (sndType == WaveKind.Sine)
        {
            // Only the lower bound is checked here. The upper limit depends on the sample rate,
            // which is not known until Render.
            if (!ParameterChecks.TryConvertToDouble(GetProperty(StringDecoder.GetString(1409897755)), out nFreq) || nFreq <= 0)
            {
                throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897511) + ParameterChecks.DescribeValue(GetProperty(StringDecoder.GetString(1409897755))) + StringDecoder.GetString(1410061852));
            }
        }

        // Get length
        var nLength = 0;
        string sFilename = null;

        // Wav needs a non-blank string. A non-string value becomes null through the as cast and is
        // rejected, and the length stays 0.
        if (sndType == WaveKind.Wav)
        {
            sFilename = GetProperty(StringDecoder.GetString(1409897771)) as string;
            if (string.IsNullOrWhiteSpace(sFilename))
            {
                throw ParameterChecks.CreateError(sPath, StringDecoder.GetString(1409897556) + ParameterChecks.DescribeValue(GetProperty(StringDecoder.GetString(1409897771))) + StringDecoder.GetString(1410061852));
            }
        }
        else
        {
            // Every non-Wav kind needs the length key as an integer from 1 to 480000, the same cap
            // ScaleChannels applies to a file's frame count.
            nLength = ParameterChecks.ParseIntInRange(sPath, StringDecoder.GetString(1409897267), GetProperty(StringDecoder.GetString(1409897267)), 1, 480000);
        }

        return new SignalSpec(sndType, nLength, nAmplitude, nFreq, sFilename);
    }

    /// <summary>
    /// Buffer lengths come from GetSampleCount. Wav, and any kind not listed, falls to default and
    /// throws InvalidOperationException.
    /// </summary>
    public float[] Render(int sampleRate)
    {
        switch (GetKind())
        {
            case WaveKind.Dc:
                return SignalGenerator.CreateFilled(GetSampleCount(), GetAmplitude());

            case WaveKind.Silence:
                return SignalGenerator.CreateBuffer(GetSampleCount());

            case WaveKind.Sine:
                // The frequency must stay below half the sample rate. At 48000 Hz, 24000 is
                // rejected and 23999.5 passes. Dividing by 2.0 keeps the half for odd rates, so
                // 44101 gives 22050.5.
                if (GetFrequency() >= (sampleRate / 2.0))
                {
                    throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), System.FormattableString.Invariant(FormattableStringFactory.Create(StringDecoder.GetString(1409897596), GetFrequency(), sampleRate)));
                }
                return SignalGenerator.GenerateSineWave(GetSampleCount(), GetFrequency(), sampleRate, GetAmplitude(), 0L);

            default:
                throw new InvalidOperationException(StringDecoder.GetString(1409897664));
        }
    }

    /// <summary>
    /// Resolves the name to an existing file through RouteFileResolver before loading it.
    /// </summary>
    public static WaveFile LoadAudioData(string filename)
    {
        var path = RouteFileResolver.ResolveExistingFile(filename, StringDecoder.GetString(1409897165), StringDecoder.GetString(1409897715));

        try
        {
            // Only InvalidDataException from WaveFile.Load is turned into a parameter error naming
            // the resolved path and the original message; other exceptions pass through unchanged.
            return WaveFile.Load(path);
        }
        catch (System.IO.InvalidDataException e)
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), StringDecoder.GetString(1410061592) + path + StringDecoder.GetString(1409897724) + e.Message);
        }
    }

    /// <summary>
    /// The checks run in order: the sample rate must match exactly, the channel count must be 1 or
    /// numChannels, and the frame count must lie in 1..480000.
    /// </summary>
    public static float[][] ScaleChannels(WaveFile waveFile, float volume, int numChannels, int sampleRate)
    {
        if (waveFile.SampleRate() != sampleRate)
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), StringDecoder.GetString(1409898250) + waveFile.SampleRate() + StringDecoder.GetString(1409898285) + sampleRate + StringDecoder.GetString(1409898308));
        }

        // For example, a mono or a stereo file both pass for numChannels 2, while a four-channel
        // file fails.
        if (waveFile.ChannelCount() != 1 && waveFile.ChannelCount() != numChannels)
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), StringDecoder.GetString(1409898322) + waveFile.ChannelCount() + StringDecoder.GetString(1409898346) + numChannels + StringDecoder.GetString(1409898365) + numChannels + StringDecoder.GetString(1410061852));
        }

        if (waveFile.FrameCount() < 1 || waveFile.FrameCount() > 480000)
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), StringDecoder.GetString(1409898322) + waveFile.FrameCount() + StringDecoder.GetString(1409898407) + 480000 + StringDecoder.GetString(1410061852));
        }

        // The result has one array per file channel, so a mono file still returns a single array
        // when numChannels is larger. Every sample is multiplied by volume into new arrays; with
        // volume 0.5, a sample of 0.8 becomes 0.4.
        return waveFile.Channels().Select(channel => channel.Select(sample => sample * volume).ToArray()).ToArray();
    }

    /// <summary>
    /// Writes two fixed strings, then the members, and closes with '}'. Because PrintMembers always
    /// returns true, a space always comes before the brace.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder(StringDecoder.GetString(1409898420));
        stringBuilder.Append(StringDecoder.GetString(1410030241));
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }
    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the stack is nearly used up, instead of
        // overflowing while formatting.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringDecoder.GetString(1409898446));
        builder.Append(GetKind().ToString());

        builder.Append(StringDecoder.GetString(1409897345));
        builder.Append(GetSampleCount().ToString());

        builder.Append(StringDecoder.GetString(1409898456));
        builder.Append(GetAmplitude().ToString());

        builder.Append(StringDecoder.GetString(1409898479));
        builder.Append(GetFrequency().ToString());

        builder.Append(StringDecoder.GetString(1409897986));
        // A null path appends nothing. The numbers above use the current culture, so decimal
        // separators depend on the locale.
        builder.Append((object)GetSourcePath());

        return true;
    }

    /// <summary>
    /// Defined through == so the two operators cannot disagree.
    /// </summary>
    public static bool operator !=(SignalSpec left, SignalSpec right) => !(left == right);

    /// <summary>
    /// The object casts compare references and avoid calling this operator again. Two nulls are
    /// equal, and a null left operand is unequal to any instance.
    /// </summary>
    public static bool operator ==(SignalSpec left, SignalSpec right)
    {
        return (object)left == right || (object)left != null && left.Equals(right);
    }
    /// <summary>
    /// Feeds the contract and the five fields, in the same order Equals compares them, into a
    /// multiply-and-add chain, so equal specs hash alike. A null path adds 0.
    /// </summary>
    public override int GetHashCode()
    {
        return ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<WaveKind>.Default.GetHashCode(_Kind)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_SampleCount)) * -1521134295 + EqualityComparer<float>.Default.GetHashCode(_Amplitude)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(_Frequency)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_SourcePath);
    }
    public override bool Equals(object obj) => Equals(obj as SignalSpec);

    public bool Equals(SignalSpec other)
    {
        // EqualityComparer uses float.Equals and double.Equals, so NaN equals NaN and 0.0 equals
        // -0.0. The path is compared ordinally and case-sensitively.
        return (object)this == other || (object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<WaveKind>.Default.Equals(_Kind, other._Kind) && EqualityComparer<int>.Default.Equals(_SampleCount, other._SampleCount) && EqualityComparer<float>.Default.Equals(_Amplitude, other._Amplitude) && EqualityComparer<double>.Default.Equals(_Frequency, other._Frequency) && EqualityComparer<string>.Default.Equals(_SourcePath, other._SourcePath);
    }
    /// <summary>
    /// The copy equals the source until either one is changed.
    /// </summary>
    public SignalSpec Clone()
    {
        return new SignalSpec(this);
    }

    /// <summary>
    /// The outputs follow the constructor's parameter order, so new SignalSpec(k, n, a, f, p)
    /// rebuilds an equal spec from var (k, n, a, f, p) = spec.
    /// </summary>
    public void Deconstruct(out WaveKind type, out int length, out float amplitude, out double frequency, out string filename)
    {
        type = GetKind();
        length = GetSampleCount();
        amplitude = GetAmplitude();
        frequency = GetFrequency();
        filename = GetSourcePath();
    }
}
