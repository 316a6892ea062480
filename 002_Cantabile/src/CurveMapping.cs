/*
 * Wraps a native curve mapping object that reshapes a value from an input range to an output range
 * along a selectable curve. Each property setter stores its value in a managed field and forwards
 * it to the native object under a fixed slot index from 0 to 5. ApplyCurve evaluates the curve
 * natively through slot 6, so the fields are the readable copy of the native state. Ranges default
 * to 0..127.
 */
using System;
using Topten.JsonKit;

public sealed class CurveMapping : NativeHandleObject
{
    double m_InputMin;
    double m_OutputMin;
    Cantabile.Core.CurveKind m_CurveKind;
    double m_CurveAmount;
    double m_InputMax = 127;
    double m_OutputMax = 127;

    /// <summary>
    /// The native object is created here, and every setter and ApplyCurve acts on this handle.
    /// </summary>
    public CurveMapping() : base(NativeInterop.Interop_Construct(NativeFunction.CreateCurveMapping, IntPtr.Zero)) { }

    // The ranges
    [Json("inputMin")] public double InputMin
    {
        get => m_InputMin;
        set => InvokeNative(0, m_InputMin = value);
    }

    [Json("inputMax")] public double InputMax
    {
        get => m_InputMax;
        set => InvokeNative(1, m_InputMax = value);
    }

    [Json("outputMin")] public double OutputMin
    {
        get => m_OutputMin;
        set => InvokeNative(2, m_OutputMin = value);
    }

    [Json("outputMax")] public double OutputMax
    {
        get => m_OutputMax;
        set => InvokeNative(3, m_OutputMax = value);
    }

    [Json("curveKind")] public Cantabile.Core.CurveKind CurveKind
    {
        get => m_CurveKind;
        // The enum is sent to native code as its integer value.
        set => InvokeNative(4, (int)(m_CurveKind = value));
    }

    [Json("curveAmount")] public double CurveAmount
    {
        get => m_CurveAmount;
        set => InvokeNative(5, m_CurveAmount = value);
    }

    /// <summary>
    /// Only the curve shape is captured. The four range bounds are not part of CurveSetting.
    /// </summary>
    public CurveSetting ToCurveData()
    {
        return new CurveSetting()
        {
            Kind = CurveKind,
            Value = CurveAmount,
        };
    }

    public void ApplyCurveData(CurveSetting c)
    {
        CurveKind = c.Kind;
        CurveAmount = c.Value;
    }

    public double ApplyCurve(double value)
    {
        return TransformDouble(6, value);
    }

    /// <summary>
    /// Uses exact double equality for all six settings, so values that differ only by rounding
    /// compare unequal. Other must not be null.
    /// </summary>
    public bool IsSameAs(CurveMapping other)
    {
        return other.InputMin == InputMin &&
               other.InputMax == InputMax &&
               other.OutputMin == OutputMin &&
               other.OutputMax == OutputMax &&
               other.CurveAmount == CurveAmount &&
               other.CurveKind == CurveKind;
    }

    /// <summary>
    /// Assigning through the properties rather than the fields forwards every setting to the new
    /// native object.
    /// </summary>
    public CurveMapping Clone()
    {
        return new CurveMapping()
        {
            InputMin = InputMin,
            InputMax = InputMax,
            OutputMin = OutputMin,
            OutputMax = OutputMax,
            CurveAmount = CurveAmount,
            CurveKind = CurveKind,
        };
    }

    // Get the display name for a curve kind
    public static string GetDisplayName(Cantabile.Core.CurveKind curveKind)
    {
        switch (curveKind)
        {
            case Cantabile.Core.CurveKind.None: return Localizer.Translate(StringDecoder.GetString(1410071402), null);
            case Cantabile.Core.CurveKind.ExpandCompress: return Localizer.Translate(StringDecoder.GetString(1410031418), null);
            case Cantabile.Core.CurveKind.Enhance: return Localizer.Translate(StringDecoder.GetString(1410031430), null);
            case Cantabile.Core.CurveKind.InverseExpandCompress: return Localizer.Translate(StringDecoder.GetString(1410031440), null);
            case Cantabile.Core.CurveKind.InverseEnhance: return Localizer.Translate(StringDecoder.GetString(1410031466), null);
            case Cantabile.Core.CurveKind.Select: return Localizer.Translate(StringDecoder.GetString(1410031490), null);
            case Cantabile.Core.CurveKind.InverseSelect: return Localizer.Translate(StringDecoder.GetString(1410031501), null);
        }

        // Any kind not listed falls back to this marker instead of throwing.
        return "???";
    }

    // Return the inverse curve kind for this curve kind
    public static Cantabile.Core.CurveKind GetInverseCurveKind(Cantabile.Core.CurveKind curveKind)
    {
        switch (curveKind)
        {
            case Cantabile.Core.CurveKind.ExpandCompress: return Cantabile.Core.CurveKind.InverseExpandCompress;
            case Cantabile.Core.CurveKind.Enhance: return Cantabile.Core.CurveKind.InverseEnhance;
            case Cantabile.Core.CurveKind.InverseExpandCompress: return Cantabile.Core.CurveKind.ExpandCompress;
            case Cantabile.Core.CurveKind.InverseEnhance: return Cantabile.Core.CurveKind.Enhance;
            case Cantabile.Core.CurveKind.Select: return Cantabile.Core.CurveKind.InverseSelect;
            case Cantabile.Core.CurveKind.InverseSelect: return Cantabile.Core.CurveKind.Select;
        }

        // None and any unlisted kind map to themselves. Every other kind pairs with its inverse in
        // both directions; for example, Select gives InverseSelect and InverseSelect gives Select.
        return curveKind;
    }
}
