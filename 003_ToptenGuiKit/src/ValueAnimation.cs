using System;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit
{
	/// <summary>
	/// An animation that interpolates between two values
	/// </summary>
	public class ValueAnimation : Animation
	{
		/// <summary>
		/// Construct a new instance of ValueAnimation
		/// </summary>
		public ValueAnimation()
		{
			// With one repeat, TotalTime equals Period.
			RepeatCount = 1;
		}

		double TotalTime
		{
			get
			{
				// Calculate
				return Period * RepeatCount;
			}
		}

		/// <summary>
		/// Start the animation
		/// </summary>
		/// <remarks>
		/// If the <see cref="Period"/> is zero then this method does nothing.
		/// </remarks>
		public override void Start()
		{
			// If period is zero, don't start
			if (Period == 0)
			{
				// A zero period would divide by zero in Position and Iteration.
				return;
			}

			base.Start();
		}

		double _period;
		double _from;

		/// <summary>
		/// Gets or sets the length in seconds of the animation
		/// </summary>
		public double Period
		{
			get { return _period; }
			set { _period = value; }
		}

		/// <summary>
		/// Gets the animation position.
		/// </summary>
		public double Position
		{
			get 
			{
				if (State == AnimationState.Finished)
					return 1.0;

				if (Oscillate)
				{
					// One period runs up from 0 to 1 at its midpoint and back down to 0.
					double r = (AnimationTime % _period) / _period;
					if (r > 0.5)
						return EasingFunction((float)(1 - (r - 0.5) * 2));
					else
						return EasingFunction((float)(r * 2));
				}
				
				// Check for finished (ie: don't just wrap back to zero)
				if (RepeatCount > 0 && AnimationTime >= TotalTime)
					return 1.0;

				return EasingFunction((AnimationTime % _period) / _period);
			}
		}

		/// <summary>
		/// Get the number of completed iterations
		/// </summary>
		public int Iteration
		{
			get
			{
				if (State == AnimationState.Finished)
					return RepeatCount;
				return (int)(AnimationTime / _period);
			}
		}

		/// <summary>
		/// Gets or sets the number of iterations required for the animation to complete
		/// </summary>
		public int RepeatCount { get; set; }

		/// <summary>
		/// Use an oscillating animation (from 0 to 1 and back)
		/// </summary>
		/// <remarks>
		/// If true, the animation will smoothly go from 0 to +1 and back 
		/// to 0 in each period. If false, the animation goes from 0 to +1
		/// </remarks>
		public bool Oscillate { get; set; }

		protected override void OnUpdate()
		{
			// A RepeatCount of zero or less never finishes by itself.
			if (RepeatCount > 0 && AnimationTime >= TotalTime)
				Finish();
			else
				base.OnUpdate();
		}

		/// <summary>
		/// Gets of sets the function used to calculate interpolation values
		/// </summary>
		public Func<double, double> EasingFunction = Easing.None;

		public double From
		{
			get
			{
				return _from;
			}
			set
			{
				_from = value;
			}
		}
		double _to = 1;

		public double To
		{
			get
			{
				return _to;
			}
			set
			{
				_to = value;
			}
		}

		public virtual double Value
		{
			get 
			{
				return From + (To - From) * Position;
			}
		}
	}
}
