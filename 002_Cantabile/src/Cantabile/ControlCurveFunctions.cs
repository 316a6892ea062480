/*
 * Converts control values between scalars and normalized positions using curves held on
 * AppHost.Instance, chosen by a string name. The CC helpers scale the normalized position to the
 * 7-bit (0–127) or 14-bit (0–16383) controller range. curve() keeps one lazily built CurveMapping
 * that each call reconfigures before applying it.
 */
using System;
using Cantabile.Core;

namespace Cantabile
{
    static class ControlCurveFunctions
    {
        /// <summary>
        /// "Linear" is served by RateCurve; any name other than the three listed throws
        /// InvalidOperationException, as does positionToScalar.
        /// </summary>
        public static double scalarToPosition(string curve, double value)
        {
            switch (curve)
            {
                case "Linear":
                    return AppHost.Instance.RateCurve.Map(value);

                case "Gain":
                    return AppHost.Instance.GainCurve.Map(value);

                case "ScaledGain":
                    return AppHost.Instance.ScaledGainCurve.Map(value);

                default:
                    throw new InvalidOperationException("Unsupported scalarToPosition curve: " + curve);
            }
        }

        public static double positionToScalar(string curve, double value)
        {
            switch (curve)
            {
                case "Linear":
                    return AppHost.Instance.RateCurve.Unmap(value);

                case "Gain":
                    return AppHost.Instance.GainCurve.Unmap(value);

                case "ScaledGain":
                    return AppHost.Instance.ScaledGainCurve.Unmap(value);

                default:
                    throw new InvalidOperationException("Unsupported positionToScalar curve: " + curve);
            }
        }

        /// <summary>
        /// Divides by 127 to get a 0–1 position before unmapping, so CC 127 becomes
        /// GainCurve.Unmap(1.0).
        /// </summary>
        public static double CCToGain(int value)
        {
            return AppHost.Instance.GainCurve.Unmap(value / 127.0);
        }

        public static int gainToCC(double value)
        {
            // Rounds to the nearest CC step; a mapped position of 0.5 gives 63.5, which
            // Math.Round's default to-even rounding makes 64.
            return (int)Math.Round(AppHost.Instance.GainCurve.Map(value) * 127);
        }

        public static double fineCCToGain(int value)
        {
            // Same as CCToGain for 14-bit values, where 16383 is the largest two-byte controller
            // value.
            return AppHost.Instance.GainCurve.Unmap(value / 16383.0);
        }

        public static int gainToFineCC(double value)
        {
            return (int)Math.Round(AppHost.Instance.GainCurve.Map(value) * 16383);
        }

        static CurveMapping _curve;
        /// <summary>
        /// The shared _curve keeps 0–1 input and output ranges; every call overwrites its kind and
        /// amount before applying it. An unknown name throws before the amount is touched.
        /// </summary>
        public static double curve(string name, double amount, double value)
        {
            if (_curve == null)
            {
                _curve = new CurveMapping() { InputMin = 0, InputMax = 1, OutputMin = 0, OutputMax = 1 };
            }

            var c = _curve;
            switch (name)
            {
                case "Enhance":
                    c.CurveKind = CurveKind.Enhance;
                    break;
                case "ExpandCompress":
                    c.CurveKind = CurveKind.ExpandCompress;
                    break;
                case "InverseEnhance":
                    c.CurveKind = CurveKind.InverseEnhance;
                    break;
                case "InverseExpandCompress":
                    c.CurveKind = CurveKind.InverseExpandCompress;
                    break;
                default:
                    throw new InvalidOperationException("Unsupported PowerCurve kind: " + name);
            }

            _curve.CurveAmount = amount;
            return _curve.ApplyCurve(value);
        }

    }
}
