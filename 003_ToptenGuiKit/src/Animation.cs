using System;
using System.Runtime.CompilerServices;

namespace Topten.GuiKit
{
	/// <summary>
	/// Base class for animations.
	/// </summary>
	/// <remarks>
	/// <para>This class provides the base mechanism for applying animations to bindable properties on windows and pipes.</para>
	/// <para>Animations are started immediately on construction and target the UI thread. They provide a callback
	/// when each frame is rendered.</para>
	/// </remarks>
	/// <seealso cref="Pipes.AnimationPipe{R}"/>
	/// <seealso cref="ValueAnimation"/>
	public abstract class Animation : IAnimationTimerListener, IDisposable
	{
		// All times are relative to the animation clock and are in units of seconds

		/// <summary>
		/// Create a new animation.
		/// </summary>
		/// <remarks>
		/// <para>The animation is started immediately on construction and target the UI thread. 
		/// An Update callback can be specified to perform calculations or update UI elements.</para>
		/// </remarks>
		protected Animation()
		{
			// Runs Start from the base constructor, before derived constructors have set their
			// fields.
			Start();
		}

		/// <summary>
		/// Start an animation that has been created (but not already started).
		/// </summary>
		/// <remarks>
		/// <para>Animations are automatically started on construction so normally
		/// calling this method is not required.</para>
		/// </remarks>
		public virtual void Start()
		{
			// True only for a new animation in its default state; paused, finished and cancelled
			// animations are not restarted here.
			if (State == AnimationState.Invalid && State != AnimationState.Running)
			{
				StartTimer();
				State = AnimationState.Running;
			}
		}

		/// <summary>
		/// Force an animation to finish
		/// </summary>
		/// <remarks>
		/// <para>Immediately completes an animation, passing the final values to the animation subscribers.</para>
		/// <para>A well behaved animation implementation will not leave the animation subscribers in an intermediate state.</para>
		/// </remarks>
		public virtual void Finish()
		{
			if (State != AnimationState.Finished)
			{
				StopTimer();
				State = AnimationState.Finished;
				
				// Subscribers get one last update after the state is Finished, so they can apply
				// final values.
				Update?.Invoke();
			}
		}

		/// <summary>
		/// Cancel the animation
		/// </summary>
		/// <remarks>
		/// <para>Immediately cancels the animation, leaving the animation subscribers 
		/// in their current (intermediate) state.</para>
		/// </remarks>
		public virtual void Cancel()
		{
			// Does not raise Update, so subscribers keep their intermediate values.
			StopTimer();
			State = AnimationState.Cancelled;
		}

		/// <summary>
		/// Reset an animation
		/// </summary>
		/// <remarks>
		/// <para>Resets the animation by cancelling the animation timer and
		/// setting its current time back to zero.</para>
		/// </remarks>
		public virtual void Reset()
		{
			StopTimer();
			_elapsedTime = 0;
			_previousAnimationTime = 0;
			State = AnimationState.Paused;
		}

		/// <summary>
		/// Return the current state of the animation
		/// </summary>
		public AnimationState State 
		{
			get { return _state; }
			protected set { _state = value; }
		}

		/// <summary>
		/// Pause an animation
		/// </summary>
		/// <remarks>
		/// <para>Stops the animation timer without changing the value of 
		/// the current animation time.</para>
		/// </remarks>
		public virtual void Pause()
		{
			if (State == AnimationState.Running)
			{
				StopTimer();
				State = AnimationState.Paused;
			}
		}

		/// <summary>
		/// Starts the animation timer 
		/// </summary>
		/// <remarks>
		/// Use this method in combination with <see cref="Pause"/> to make a clean
		/// pause and resume for animations.
		/// </remarks>
		protected void StartTimer()
		{
			if (!_timerStarted)
			{
				_timerStarted = true;
				// Base and current times start equal, so the running segment adds zero until the
				// first tick.
				_baseTime = AnimationTimer.CurrentTime;
				_currentTime = _baseTime;
				AnimationTimer.Register(this);
			}
		}

		/// <summary>
		/// Stops the animation timer 
		/// </summary>
		protected void StopTimer()
		{
			if (_timerStarted)
			{
				_timerStarted = false;
				AnimationTimer.Revoke(this);
				// Folds the running segment into the elapsed total before the base time is
				// cleared, so a later StartTimer resumes from the same time.
				_elapsedTime += _currentTime - _baseTime;
				_previousAnimationTime = _elapsedTime;
				_baseTime = 0;
				_currentTime = 0;
			}
		}

		/// <summary>
		/// Returns the current animation time since the animation started
		/// </summary>
		/// <remarks>
		/// <para>You can read or set the animation time as necessary.  Resetting
		/// the animation time doesn't immediately redisplay the layer.</para>
		/// </remarks>
		public double AnimationTime { 
			get 
			{
				// Total time is the time banked from earlier run segments plus the current
				// segment, in seconds.
				return _elapsedTime + _currentTime - _baseTime; 
			} 
			set 
			{
				// Keeps the gap since the last update the same across the jump, so
				// TimeSinceLastUpdate does not spike.
				_previousAnimationTime = value - TimeSinceLastUpdate;
				_elapsedTime = value;
				// Restarts the current segment at zero length, so the getter returns the assigned
				// value.
				_baseTime = _currentTime;
			} 
		}

		double _previousAnimationTime;	// Animation time at last timer tick
		double _elapsedTime;
		double _baseTime;
		double _currentTime;
		AnimationState _state;
		bool _timerStarted;

		/// <summary>
		/// Gets the elapsed time (in seconds) since the last time the <see cref="Update"/> callback was made.
		/// </summary>
		/// <remarks>
		/// This property can be used to smooth-out animations that are subject to jitter.
		/// </remarks>
		public double TimeSinceLastUpdate
		{
			get 
			{
				return AnimationTime - _previousAnimationTime;
			}
		}

		void IAnimationTimerListener.OnAnimationTimer()
		{
			// Saved before the clock moves, so TimeSinceLastUpdate gives exactly this tick's step.
			_previousAnimationTime = AnimationTime;
			_currentTime = AnimationTimer.CurrentTime;
			OnUpdate();
		}

		/// <summary>
		/// Called when the animation state is updated (ie: once per displayed frame)
		/// </summary>
		/// <remarks>
		/// Animations that just need to apply a simple custom calculation to target properties
		/// can use this event and not bother deriving a custom class (eg: <see cref="ValueAnimation"/>).
		/// </remarks>
		public event Action Update;

		protected virtual void OnUpdate()
		{
			Update?.Invoke();
		}

		/// <summary>
		/// Dispose of the animation
		/// </summary>
		/// <remarks>
		/// Calls the <see cref="Cancel"/> method.
		/// </remarks>
		public void Dispose()
		{
			Cancel();
		}
	}

}
