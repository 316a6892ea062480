/*
 * Wraps a native canvas object created through Interop_Construct with function 70 and passes each
 * operation to InvokeNative under its own opcode. Several calls pack their arguments into one
 * integer first: an id with a float, two ints, or colour bytes. Text alignment, line width, line
 * cap, font size and path are mirrored in fields. Their setters store the value and then send it,
 * and their getters read the field back without a native call. Most list getters ask for a count
 * first and then fetch each element by index, while GetNames reads until an empty string comes
 * back.
 */
using System;
using System.Collections.Generic;

internal sealed class NativeCanvas : NativeHandleObject, ISessionDocument, IDisposable
{
    const NativeFunction CanvasFunction = (NativeFunction)70;
    const NativeCallback ContextKind = NativeCallback.Canvas;

    int textAlign;
    int lineWidth = 2;
    int lineCap = 2;
    int fontSize = 16;
    string path = string.Empty;

    public NativeCanvas() : base(NativeInterop.Interop_Construct(CanvasFunction, 0))
    {
    }

    public NativeCallback GetContext()
    {
        return ContextKind;
    }

    /// <summary>
    /// The id goes into the low 32 bits as a uint, so a negative id cannot sign-extend into the
    /// upper half. The raw IEEE bits of the float go into the high 32 bits, so Pack(3, 1.0f) gives
    /// 0x3F800000_00000003.
    /// </summary>
    static long Pack(int valueId, float value) { return (uint)valueId | (((long)BitConverter.SingleToUInt32Bits(value)) << 32); }

    public void SetPointSize(int valueId, float value)
    {
        InvokeNative(34, Pack(valueId, value));
    }

    public void SetTextAt(int valueId, string value)
    {
        InvokeNative(35, $"{valueId} {value}");
    }

    public void SetCurrentFontSize(int a)
    {
        // This updates the same cached fontSize field as SetFontSize but sends a different opcode,
        // so GetFontSize returns whichever value was set last.
        InvokeNative(36, fontSize = a);
    }

    public void SetFlags(int a)
    {
        InvokeNative(37, a);
    }

    public void SetOptions(bool shadow, bool sizeToFit, string classAndParts, int width)
    {
        // Only whether width is positive is sent, not the width itself. For example, shadow true,
        // sizeToFit false and width 10 give flags 4|2 = 6, sent as "6 " followed by classAndParts.
        InvokeNative(38, $"{(width > 0 ? 4 : 0) | (shadow ? 2 : 0) | (sizeToFit ? 1 : 0)} {classAndParts}");
    }

    public void SetMode(int a)
    {
        InvokeNative(33, a);
    }

    public void SetPair(int alignment, int width)
    {
        // Alignment fills the low 32 bits as a uint and width fills the high 32 bits.
        InvokeNative(25, ((uint)alignment) | ((long)width << 32));
    }

    public unsafe TimeSpanPoint[] GetItems2()
    {
        // Native code writes each element into a stack TimeSpanPoint through its address, and the
        // element is then copied into the array.
        var len = (int)InvokeNative(26);
        var r = new TimeSpanPoint[len];
        for (int i = 0; i < len; i++)
        {
            TimeSpanPoint item;
            InvokeNative(27, i, (nint)(&item));
            r[i] = item;
        }
        return r;
    }

    public void Flush()
    {
        InvokeNative(28);
    }

    public int Measure(int a, float b)
    {
        return (int)InvokeNative(23, Pack(a, b));
    }

    public int GetStatus()
    {
        return (int)InvokeNative(24);
    }

    public void SetScale(int a, float b)
    {
        InvokeNative(29, Pack(a, b));
    }

    public void SetEnabled(bool a)
    {
        InvokeNative(30, a);
    }

    public int GetCount2()
    {
        return (int)InvokeNative(31);
    }

    public int GetFlags()
    {
        return (int)InvokeNative(32);
    }

    public double GetRatio(int index)
    {
        return GetDoubleValue(19, index);
    }

    public double GetOffset(int index)
    {
        return GetDoubleValue(20, index);
    }

    public int GetTextAlignValue()
    {
        // This queries the native side, unlike GetTextAlign, which returns the cached field.
        return (int)InvokeNative(22);
    }

    public void SetIndex(int index)
    {
        InvokeNative(21, index);
    }

    public void SetVisible(bool a)
    {
        InvokeNative(18, a);
    }

    public string ReadText()
    {
        return GetStringValue(17, 0);
    }

    public string ReadLine()
    {
        var r = GetStringValue(0, 0);
        // An empty string is turned into null, which is the end marker for GetNames, so a line
        // that is really empty cannot be returned.
        if (r == string.Empty)
            return null;
        return r;
    }

    public string[] GetNames()
    {
        var items = new List<string>();
        string item;
        while ((item = ReadLine()) != null)
        {
            items.Add(item);
        }

        return items.ToArray();
    }

    public unsafe TimingInfo GetRect()
    {
        TimingInfo metrics;
        // Native code fills the whole struct through the pointer before it is returned by value.
        InvokeNative(5, (nint)(&metrics));
        return metrics;
    }

    public int GetTextAlign()
    {
        return textAlign;
    }

    public void SetTextAlign(int a)
    {
        InvokeNative(39, textAlign = a);
    }

    public int GetLineWidth()
    {
        return lineWidth;
    }

    public void SetLineWidth(int a)
    {
        InvokeNative(1, lineWidth = a);
    }

    public int GetLineCap()
    {
        return lineCap;
    }

    public void SetLineCap(int a)
    {
        InvokeNative(2, lineCap = a);
    }

    public int GetFontSize()
    {
        return fontSize;
    }

    public void SetFontSize(int a)
    {
        InvokeNative(3, fontSize = a);
    }

    public string GetPath()
    {
        return path;
    }

    public void SetPath(string value)
    {
        InvokeNative(4, path = value);
    }

    public void SetColor(byte r, byte g, byte b = 0)
    {
        // Red goes in the low byte, then green, then blue, so (0x10, 0x20, 0x30) sends 0x302010.
        InvokeNative(6, r | (g << 8) | (b << 16));
    }

    public void SetColor(MidiMessage col)
    {
        // Status, Data1, Data2 and Data3 fill bytes 0 to 3 in order, the same layout GetItems
        // unpacks.
        InvokeNative(6, col.Status | (col.Data1 << 8) | (col.Data2 << 16) | (col.Data3 << 24));
    }

    public MidiMessage[] GetItems()
    {
        var count = (int)InvokeNative(7);
        var colours = new MidiMessage[count];
        for (int i = 0; i < count; i++)
        {
            var u = (uint)InvokeNative(8, i).ToInt64();
            // The packed value is split back into four bytes, low byte first, with the first
            // constructor argument fixed at 0.
            colours[i] = new MidiMessage(0u, (byte)u, (byte)(u >> 8), (byte)(u >> 16), (byte)(u >> 24));
        }
        return colours;
    }

    public int GetCount()
    {
        return (int)InvokeNative(9);
    }

    public double[] GetValues()
    {
        var count = (int)InvokeNative(10);
        var ends = new double[count];
        for (int i = 0; i < count; i++)
        {
            ends[i] = GetDoubleValue(11, i);
        }
        return ends;
    }

    public int GetBoundsWidth()
    {
        return (int)InvokeNative(12);
    }

    public int GetBoundsHeight()
    {
        return (int)InvokeNative(13);
    }

    public void SetLayer(int a)
    {
        InvokeNative(14, a);
    }

    public void Clear()
    {
        InvokeNative(15);
    }

    public void SetPosition(int textOffset, int colour)
    {
        // textOffset fills the low 16 bits and colour is shifted above it, so (5, 2) sends
        // 0x20005.
        InvokeNative(16, textOffset | (colour << 16));
    }
}
