/*
 * Moves a scroll position after release: it first eases the position exponentially toward a target
 * projected from the fling velocity. Once the position leaves [min, max], a spring pulls it back
 * to the nearest bound. Init picks the starting mode and calls Start. Each timer tick, OnUpdate
 * advances the active mode, stores the result in Value, and then either raises Update or calls
 * Finish.
 */
using System;

namespace Topten.GuiKit
{
    public class OverscrollAnimation  : Animation
    {
		const double DecelerationTime = 2.4;
		const double DistanceFactor = 0.3;
		const double Rolloff = 4.5;
		const double MaxVelocity = 1600;

		public OverscrollAnimation()
		{
			_bounceBackSpring = CreateBounceBackSpring();
		}

		public static Spring CreateBounceBackSpring()
		{
			return new Spring()
			{
				Config = new SpringConfig(bounciness: 190.2, speed: 32f),
				RestDisplacementThreshold = 0.05,
				RestSpeedThreshold = 1,
				OvershootClampingEnabled = true
			};
		}

		public static double Resist(double allowed, double target, double limit)
		{
			if (target == allowed)
				return target;
			// Softens overshoot with tanh, so the result never gets further than limit/2 past
			// allowed; e.g. allowed 0, target -100, limit 200 gives tanh(-0.5)*100 ≈ -46.2.
			return allowed + Math.Tanh((target - allowed) / limit) * (limit / 2);
		}

		public static double Resist(double allowedMin, double allowedMax, double target, double limit)
		{
			if (target < allowedMin)
				return Resist(allowedMin, target, limit);
			if (target > allowedMax)
				return Resist(allowedMax, target, limit);
			else
				return target;
		}

		public void Init(double start, double velocity, double min, double max)
		{
			_min = min;
			_max = max;
			_start = start;
			// Projects the rest point as velocity times 0.72 s; e.g. velocity 1000 puts the target
			// 720 units past start.
			_target = _start + velocity * DecelerationTime * DistanceFactor;

			if (_start < min || _start > max)
			{
				_bounceBackSpring.CurrentValue = _start;
				// Starting outside the range goes straight to the spring, aimed at whichever bound
				// was crossed.
				_bounceBackSpring.EndValue = _start < min ? min : _max;
				_bounceBackSpring.Velocity = velocity;
				_mode = Mode.Bouncing;
			}
			else
			{
				_mode = Mode.Decelerating;
			}
			Start();
		}

		public void Init(double start, double target)
		{
			_start = start;
			_target = target;
			// Collapsing min and max onto the target makes the spring the only mode and its end
			// the only rest point.
			_min = _target;
			_max = _target;
			_bounceBackSpring.CurrentValue = _start;
			_bounceBackSpring.EndValue = _target;
			_bounceBackSpring.Velocity = 0;
			_mode = Mode.Bouncing;
			Start();
		}

		private enum Mode
		{
			Decelerating,
			Bouncing,
		}

		Mode _mode;

		double _min, _max, _target, _start;

		double Resist(double val, double allow)
		{
			if (val < _min)
				return Resist(_min, val, allow);
			if (val > _max)
				return Resist(_max, val, allow);
			return val;
		}

		Spring _bounceBackSpring;

		double _val;

		protected override void OnUpdate()
		{
			if (_mode == Mode.Decelerating)
			{
				// Progress time
				var t = this.AnimationTime / DecelerationTime;
				if (t > 1)
					t = 1;

				// RollOff and calculate new position
				var prevVal = _val;
				// With Rolloff 4.5, r reaches 1 - e^-4.5 ≈ 0.989 at t = 1, so the position settles
				// about 1% short of the target.
				var r = 1 - Math.Exp(-t * Rolloff);
				_val = _start + (_target - _start) * r;

				// Hit limit?
				if (_val < _min || _val > _max)
				{
					_bounceBackSpring.CurrentValue = _val;
					_bounceBackSpring.EndValue = _val < _min ? _min : _max;
					// The spring inherits the last frame's speed, giving a continuous hand-off.
					_bounceBackSpring.Velocity = (_val - prevVal) / TimeSinceLastUpdate;
					_mode = Mode.Bouncing;
					return;
				}
				else
				{
					// Done?
					if (this.AnimationTime >= DecelerationTime)
					{
						Finish();
						return;
					}
				}
			}
			else
			{
				// Done?
				if (_bounceBackSpring.ShouldAdvance)
				{
					_bounceBackSpring.Advance(TimeSinceLastUpdate);
					_val = _bounceBackSpring.CurrentValue;
				}
				else
				{
					_val = _bounceBackSpring.EndValue;
					Finish();
					return;
				}
			}

			base.OnUpdate();
		}

		public double Value
		{
			get
			{
				return _val;
			}
		}
    }
}
