using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// The stiffness (tension) and damping (friction) of a <see cref="Spring"/>
    /// </summary>
    public class SpringConfig
    {
        public SpringConfig(double tension, double friction)
        {
            Tension = tension;
            Friction = friction;
        }

        /// <summary>
        /// A spring given by how much it bounces and how fast it moves (each about 0 to 34),
        /// mapped onto tension and friction the way the Rebound spring library does
        /// </summary>
        public SpringConfig(double bounciness, float speed)
        {
            double normalize(double v, double start, double end) => (v - start) / (end - start);
            double project(double n, double start, double end) => start + n * (end - start);

            var b = project(normalize(bounciness / 1.7, 0, 20), 0, 0.8);
            var s = normalize(speed / 1.7, 0, 20);
            var bouncyTension = project(s, 0.5, 200);

            // The friction that just stops the spring bouncing at this tension
            double noBounce;
            if (bouncyTension <= 18)
                noBounce = 0.0007 * Math.Pow(bouncyTension, 3) - 0.031 * Math.Pow(bouncyTension, 2) + 0.64 * bouncyTension + 1.28;
            else if (bouncyTension <= 44)
                noBounce = 0.000044 * Math.Pow(bouncyTension, 3) - 0.006 * Math.Pow(bouncyTension, 2) + 0.36 * bouncyTension + 2;
            else
                noBounce = 0.00000045 * Math.Pow(bouncyTension, 3) - 0.000332 * Math.Pow(bouncyTension, 2) + 0.1078 * bouncyTension + 5.84;

            var t = 2 * b - b * b;
            var bouncyFriction = noBounce + t * (0.01 - noBounce);

            Tension = (bouncyTension - 30) * 3.62 + 194;
            Friction = (bouncyFriction - 8) * 3 + 25;
        }

        public double Tension { get; }
        public double Friction { get; }
    }

    /// <summary>
    /// A damped spring pulling a value towards EndValue
    /// </summary>
    public class Spring
    {
        const double SolverTimestep = 0.001;
        const double MaxDeltaTime = 0.064;

        public SpringConfig Config { get; set; } = new SpringConfig(40, 7);

        public double CurrentValue { get; set; }
        public double EndValue { get; set; }
        public double Velocity { get; set; }

        /// <summary>
        /// The spring is at rest when within this distance of the end value...
        /// </summary>
        public double RestDisplacementThreshold { get; set; } = 0.001;

        /// <summary>
        /// ...and moving slower than this
        /// </summary>
        public double RestSpeedThreshold { get; set; } = 0.001;

        /// <summary>
        /// Stops the spring at the end value instead of letting it pass it
        /// </summary>
        public bool OvershootClampingEnabled { get; set; }

        public bool IsAtRest => Math.Abs(Velocity) <= RestSpeedThreshold && Math.Abs(EndValue - CurrentValue) <= RestDisplacementThreshold;

        public bool ShouldAdvance => !IsAtRest;

        /// <summary>
        /// Moves the spring on by a time in seconds
        /// </summary>
        public void Advance(double dt)
        {
            if (IsAtRest)
                return;

            dt = Math.Min(dt, MaxDeltaTime);
            var startSide = Math.Sign(CurrentValue - EndValue);
            while (dt > 0)
            {
                var step = Math.Min(dt, SolverTimestep);
                var acceleration = Config.Tension * (EndValue - CurrentValue) - Config.Friction * Velocity;
                Velocity += acceleration * step;
                CurrentValue += Velocity * step;
                dt -= step;

                if (OvershootClampingEnabled && startSide != 0 && Math.Sign(CurrentValue - EndValue) != startSide)
                {
                    CurrentValue = EndValue;
                    Velocity = 0;
                    break;
                }
            }

            if (IsAtRest)
            {
                CurrentValue = EndValue;
                Velocity = 0;
            }
        }
    }
}
