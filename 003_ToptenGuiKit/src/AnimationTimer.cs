using System;
using System.Collections.Generic;
using Topten.GuiKit.Interop;
using WinApi = Topten.GuiKit.Interop.WinApi;

namespace Topten.GuiKit
{
	/// <summary>
	/// A high resolution timer used for animation timing
	/// </summary>
	/// <remarks>
	/// <para>Timers are always executed from the UI thread.  Timer
	/// events are handle via classes derived from <see cref="IAnimationTimerListener"/>
	/// which are registered and de-registered via the <see cref="Register(IAnimationTimerListener)"/>
	/// and <see cref="Revoke(IAnimationTimerListener)"/> methods.</para>
	/// <para>Timers are (nearly) always running when required.</para>
	/// </remarks>
	public static class AnimationTimer
	{
		/// <summary>
		/// Register a listener for animation ticks
		/// </summary>
		/// <param name="listener">The object whose <see cref="IAnimationTimerListener.OnAnimationTimer"/> method should be called</param>
		public static void Register(IAnimationTimerListener listener)
		{
			_handlers.Add(new WeakReference(listener));
			if (_handlers.Count+_callbacks.Count == 1)
			{
				if (_timer == null)
					_timer = CreateTimer();
				_timer.Start();
			}
		}

		/// <summary>
		/// De-register a listener from animation ticks
		/// </summary>
		/// <param name="listener">The object whose <see cref="IAnimationTimerListener.OnAnimationTimer"/> is to be removed</param>
		public static void Revoke(IAnimationTimerListener listener)
		{
			// Revoke can be called during ticks (ie: _iterpos >= 0) so take care!!
			if (_handlerIterPos >= 0)
			{
				for (int i = _handlers.Count - 1; i >= 0; i--)
				{
					if (_handlers[i].Target == listener)
					{
						if (i < _handlerIterPos)
							_handlerIterPos--;
						_handlers.RemoveAt(i);
					}
				}
			}
			else
			{
				_handlers.RemoveAll(x => x.Target == listener);
			}
			if (_handlers.Count + _callbacks.Count == 0)
				_timer.Stop();
		}

		/// <summary>
		/// Register a function to be called on animation ticks
		/// </summary>
		/// <param name="action">The function to call on each animation tick</param>
		/// <remarks>
		/// This method is equivalent to creating an <see cref="IAnimationTimerListener"/> 
		/// derived class where the <see cref="IAnimationTimerListener.OnAnimationTimer"/>
		/// calls <paramref name="action"/>.
		/// </remarks>
		public static Action Register(Action action)
		{
			_callbacks.Add(action);
			if (_handlers.Count + _callbacks.Count == 1)
			{
				if (_timer == null)
					_timer = CreateTimer();
				_timer.Start();
			}
			return action;
		}

		/// <summary>
		/// De-register a function from animation ticks
		/// </summary>
		/// <param name="action">The function passed when previously registering</param>
		public static void Revoke(Action action)
		{
			// Revoke can be called during ticks (ie: _iterpos >= 0) so take care!!
			if (_callbackIterPos >= 0)
			{
				for (int i = _callbacks.Count - 1; i >= 0; i--)
				{
					if (_callbacks[i] == action)
					{
						if (i < _callbackIterPos)
							_callbackIterPos--;
						_callbacks.RemoveAt(i);
					}
				}
			}
			else
			{
				_callbacks.Remove(action);
			}
			if (_handlers.Count + _callbacks.Count == 0)
				_timer.Stop();
		}

		/// <summary>
		/// Kills the animation timer
		/// </summary>
		/// <remarks>
		/// If future animations are started, the timer will restart
		/// </remarks>
		public static void Stop()
		{
#if DEBUG
			if (_handlers.Count != 0 || _callbacks.Count != 0)
				throw new InvalidOperationException("Shutting down animation timer but there are still animation handlers or callbacks pending!");
#endif
			_timer.Stop();
			_timer = null;
		}

		/// <summary>
		/// Event raised indicating the start of the timer processing cycle (paired with GuiSystem.OnEndAnimationCycle)
		/// </summary>
		public static event Action<uint> OnStartAnimationCycle;

		/// <summary>
		/// The elapsed time in seconds since the previous animation tick
		/// </summary>
		/// <remarks>
		/// Useful for simple animations that have been written 
		/// assuming a constant frame rate.
		/// </remarks>
		public static double ElapsedTime
		{
			get { return CurrentTime - _previousTime; }
		}

		/// <summary>
		/// Gets a hihgly-precise timer for animations.
		/// </summary>
		/// <remarks>This value is updated immediately before animation callbacks.</remarks>
		public static uint TickID;

		// Like elapsed time, but caps the elapsed time at 1/30th of a second
		// Useful for simple animations that have been written 
		// assuming a constant frame rate.
		public static double ElapsedTimeConstrained
		{
			get 
			{
				double elapsed = ElapsedTime;
				if (elapsed > 1 / 30.0)
					elapsed = 1 / 30.0;
				return elapsed;
			}
		}

		/// <summary>
		/// Gets the current high-precision timer
		/// </summary>
		/// <remarks>This value uses the same time reference as returned by <see cref="Timer.TickCount"/>.</remarks>
		public static double CurrentTime
		{
			get
			{
				return _inTimerDispatch ? TickID / 1000.0 : Timer.TickCount / 1000.0;
			}
		}

		static bool _inTimerDispatch;
		static double _previousTime = CurrentTime;

		static int _handlerIterPos = -1;
		static int _callbackIterPos = -1;

		static List<WeakReference>	_handlers = new List<WeakReference>();
		static List<Action>	_callbacks = new List<Action>();

		static Timer _timer = CreateTimer();

		static Timer CreateTimer()
		{
			return new Timer(FramePeriod(), (t) =>
		{
			_inTimerDispatch = true;

			TickID = Timer.TickCount;

			if (OnStartAnimationCycle != null)
				OnStartAnimationCycle(TickID);

			_handlerIterPos = _handlers.Count - 1;
			while (_handlerIterPos >= 0)
			{
				IAnimationTimerListener item = (IAnimationTimerListener)_handlers[_handlerIterPos].Target;
				if (item != null)
					item.OnAnimationTimer();
				else
					_handlers.RemoveAt(_handlerIterPos);
				_handlerIterPos--;
			}

			_callbackIterPos = _callbacks.Count - 1;
			while (_callbackIterPos >= 0)
			{
				_callbacks[_callbackIterPos]();
				_callbackIterPos--;
			}

			if (_handlers.Count + _callbacks.Count == 0)
			    _timer.Stop();

			_previousTime = CurrentTime;

			_inTimerDispatch = false;

		});
		}

		// The animation frame period, in seconds
		static double FramePeriod()
		{
			return 0.025;
		}
	}
}
