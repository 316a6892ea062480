using Topten.GuiKit.Utils;
using System;
using System.Collections.Generic;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit
{
     /// <summary>
     /// Represents a touch on the host surface.
     /// </summary>
     public class Touch
     {
          private Gesture _capturedBy;
          private List<Gesture> _trackedBy;
          private int _updatePos;
          private bool _hasMoved;

          /// <summary>
          /// Get/set the number of taps that're associated with this touch.  1 = single click/tap, 2 = double click, 3 = triple click etc...
          /// </summary>
          public int TapCount { get; set; } = 1;

          /// <summary>
          /// Construct a new touch
          /// </summary>
          /// <param name="host">The view host that owns this touch</param>
          /// <param name="kind">The kind of touch</param>
          /// <param name="touchId">A unique identifier</param>
          public Touch(ViewHost host, TouchKind kind, int touchId)
          {
               this.ViewHost = host;
               Kind = kind;
               Id = touchId;
               State = TouchState.None;
          }

          /// <summary>
          /// Cancels this touch and starts a new one on the specified view host
          /// </summary>
          /// <param name="newHost">The new view host</param>
          /// <returns>A new touch object</returns>
          /// <remarks>
          /// Use this method when a touch needs to move from one top level window to another - for
          /// example when a combobox dropdown is open and the mouse is over the other top level window.
          ///  </remarks>
          public Touch Transfer(ViewHost newHost)
          {
               return TransferInternal(newHost, null);
          }

          /// <summary>
          /// Cancels this touch and starts a new one on the specified view host
          /// </summary>
          /// <param name="targetView">The view that the touch is tracking</param>
          /// <returns>A new touch object</returns>
          /// <remarks>
          /// Use this method when a touch needs to move from one top level window to another - for
          /// example when a combobox dropdown is open and the mouse is over the other top level window.
          ///  </remarks>
          public Touch Transfer(View targetView)
          {
               return TransferInternal(targetView.ViewHost, targetView);
          }


          private Touch TransferInternal(ViewHost newHost, View targetView)
          {
               // A transfer to the same host returns null and leaves this touch unchanged. Callers
               // must handle a null result.
               if (newHost == ViewHost)
                    return null;

               // Update as cancelled
               Update(TouchState.Leave);


               // Get new pointer position
               Vector cursorPos;
               // The mouse position is taken from the new host, while other pointers are converted
               // from this touch's last screen position.
               if (PointerKind == PointerKind.Mouse)
               {
                    cursorPos = newHost.CursorPosition;
               }
               else
               {
                    // Touches track position outside the view host,
                    // so we have to convert the position manually
                    var screenPos = new ScreenCoord(ViewHost, HostPixels);
                    cursorPos = screenPos.Get(newHost);
               }

               // Create a new touch
               var hostPixels = newHost.DpiScale.ToPixels(cursorPos);
               // The new touch keeps the same Id, Kind and TapCount, so a double click can
               // continue across windows.
               Touch newTouch = new Touch(newHost, Kind, Id);
               newTouch.TapCount = TapCount;
               newTouch.Update(TouchState.Enter, hostPixels);
               newHost.TransferTouchInternal(newTouch, targetView);
               return newTouch;
          }

          /// <summary>
          /// Get the id of this touch
          /// </summary>
          public int Id { get; set; }

          /// <summary>
          /// Get the kind of this touch - eg: Mouse, Touch, etc...
          /// </summary>
          public TouchKind Kind { get; set; }

          /// <summary>
          /// Get the flags associated with this touch
          /// </summary>
          public TouchFlags Flags { get; set; }

          /// <summary>
          /// Returns true if this is a mouse move touch
          /// </summary>
          public bool IsMouseMove => State == TouchState.Move && Kind == TouchKind.MouseOver;

          /// <summary>
          /// Gets the kind of pointer device for this touch (ie: mouse, pen, touch)
          /// </summary>
          public PointerKind PointerKind
          {
               get
               {
                    switch (Kind)
                    {
                         case TouchKind.MouseOver:
                         case TouchKind.LeftMouse:
                         case TouchKind.RightMouse:
                              return PointerKind.Mouse;
                         case TouchKind.Pen:
                              return PointerKind.Pen;
                         case TouchKind.Touch:
                              return PointerKind.Touch;
                    }
                    return PointerKind.None;
               }
          }

          /// <summary>
          /// Returns true if this is a primary input device (ie: mouse left, touch, pen)
          /// </summary>
          public bool IsPrimary => Kind == TouchKind.LeftMouse || Kind == TouchKind.Touch || Kind == TouchKind.Pen;

          /// <summary>
          /// Returns true if this is an alternate input device (ie: mouse right)
          /// </summary>
          public bool IsAlternate => Kind == TouchKind.RightMouse;

          /// <summary>
          /// Returns the current touch state
          /// </summary>
          public TouchState State { get; private set; }

          /// <summary>
          /// Get the view host for this touch
          /// </summary>
          public ViewHost ViewHost { get; private set; }

          /// <summary>
          /// Get the pixel coordinate of this touch, expressed relative to the
          /// current view host
          /// </summary>
          public VectorI HostPixels { get; private set; }

          /// <summary>
          /// Get the pixel coordinate that this touch started, expressed relative to the
          /// current view host
          /// </summary>
          public VectorI OriginHostPixels { get; private set; }

          /// <summary>
          /// Converts the host pixel coordinate for this touch to be relative to the given view
          /// </summary>
          /// <param name="view">The view</param>
          /// <returns>The view coordinate of this touch</returns>
          public Vector ViewPoint(View view)
          {
               return view.FromHostPixels(HostPixels);
          }

          /// <summary>
          /// Converts the pixel coordinate that this touch started to be relativeo to the given view
          /// </summary>
          /// <param name="view">The view</param>
          /// <returns>The view coordinate of this touch</returns>
          public Vector OriginViewPoint(View view)
          {
               return view.FromHostPixels(OriginHostPixels);
          }

          /// <summary>
          /// Get/set the target view for a tooltip touch
          /// </summary>
          public View TargetView { get; set; }

          /// <summary>
          /// Adds a gesture to the list of tracked gestures
          /// </summary>
          /// <remarks>
          /// All tracked gestures receive touch updates in the order in which
          /// they were added.  Gestures may add themselves to the list of tracked touches.
          /// </remarks>
          /// <param name="gesture">The gesture to track</param>
          public void Track(Gesture gesture)
          {
               // A captured touch cannot also be tracked directly. ReleaseCapture calls Track only
               // after clearing capture.
               if (State == TouchState.Cancelled)
                    throw new InvalidOperationException("Can't track a cancelled touch");

               if (_capturedBy != null)
                    throw new InvalidOperationException("Can't track a captured touch");

               if (_trackedBy == null)
               {
                    _trackedBy = new List<Gesture>();
               }
               _trackedBy.Add(gesture);
          }

          /// <summary>
          /// Removes a gesture from the list of tracked gestures
          /// </summary>
          /// <param name="gesture">The gesture to stop tracking</param>
          public void Untrack(Gesture gesture)
          {
               if (_trackedBy == null)
                    return;

               int index = _trackedBy.IndexOf(gesture);
               if (index >= 0)
               {
                    _trackedBy.RemoveAt(index);
                    // This keeps the index used by the loop in Update pointing at the next gesture
                    // when an earlier entry, or the current one, is removed during dispatch.
                    if (index <= _updatePos)
                         _updatePos--;
               }
          }

          /// <summary>
          /// Returns true if this touch is being tracked by a given gesture
          /// </summary>
          /// <param name="gesture">The gesture to test</param>
          /// <returns>True if being tracked by the specified gesture</returns>
          public bool IsTracking(Gesture gesture)
          {
               if (_trackedBy == null)
                    return false;

               return _trackedBy.Contains(gesture);
          }

          /// <summary>
          /// Return true if this touch is being tracked by almost one gesture
          /// </summary>
          public bool IsTracked => _trackedBy != null && _trackedBy.Count != 0;

          /// <summary>
          /// Captures this touch for a specific gesture
          /// </summary>
          /// <param name="gesture">The gesture to capture</param>
          /// <remarks>
          /// A captured touch may still be tracked by multiple gestures (although only one can
          /// capture a touch).  When captured gestures don't receive events based on the
          /// spatial position of this touch - they always receive the event.
          /// </remarks>
          public void Capture(Gesture gesture)
          {
               // The message repeats the tracking text, but this check rejects capturing a
               // cancelled touch.
               if (State == TouchState.Cancelled)
                    throw new InvalidOperationException("Can't track a captured touch");

               if (_capturedBy == gesture)
                    return;

               if (_capturedBy != null)
                    throw new InvalidOperationException("Can't capture an already captured pointer");

               // Cancel any tracked gestures that want to be cancelled when capture occurs
               if (_trackedBy != null)
               {
                    // The loop runs backwards so that removing entries does not skip any.
                    for (int i = _trackedBy.Count - 1; i >= 0; i--)
                    {
                         var t = _trackedBy[i];
                         if (t == gesture)
                              continue;

                         // Only gestures that choose to cancel are removed. Others keep tracking
                         // alongside the capturing gesture.
                         if (!t.OnShouldCancelWhenCaptured(this, gesture))
                              continue;

                         CancelGesture(t);
                         Untrack(t);
                    }
               }

               _capturedBy = gesture;
          }

          /// <summary>
          /// Releases a captured touch from a specific gesture
          /// </summary>
          /// <param name="gesture">The gesture to release from</param>
          /// <param name="continueTracking">True to continue tracking, false to cancel the gesture</param>
          public void ReleaseCapture(Gesture gesture, bool continueTracking)
          {
               if (_capturedBy != gesture)
                    return;

               _capturedBy = null;
               if (continueTracking)
               {
                    // The released gesture is tracked again and will keep getting updates. Track
                    // throws if the touch has been cancelled since then.
                    Track(gesture);
               }
               else
               {
                    CancelGesture(gesture);
               }
          }

          /// <summary>
          /// Gets the gesture this touch is captured by, or null
          /// </summary>
          public Gesture CapturedBy => _capturedBy;

          /// <summary>
          /// Returns true if this touch is captured by a gesture
          /// </summary>
          public bool IsCaptured => _capturedBy != null;

          /// <summary>
          /// Update the state of this touch
          /// </summary>
          /// <param name="state">The new state of this touch</param>
          public void Update(TouchState state)
          {
               Update(state, HostPixels);
          }

          /// <summary>
          /// Update the state of this touch
          /// </summary>
          /// <param name="state">The new state of this touch</param>
          /// <param name="hostPixels">The new position of this touch</param>
          public void Update(TouchState state, VectorI hostPixels)
          {
               // Going to Up first sends a PreUp to handlers which might want
               // to complete a drag before the touch is released.
               if (state == TouchState.Up)
               {
                    // Up is split into two updates, PreUp then Up, and each reaches every gesture.
                    Update(TouchState.PreUp);
               }

               // Record values for logging if an exception occurs below
               var wasCapturedBy = _capturedBy;
               // A snapshot is taken before dispatch, since Leave or Cancelled clear these fields
               // and gestures can change them.
               var wasTrackedBy = _trackedBy?.ToArray();

               try
               {
                    // Update pos
                    if (State == TouchState.None || state == TouchState.Down || state == TouchState.Enter)
                    {
                         OriginHostPixels = hostPixels;
                    }
                    HostPixels = hostPixels;
                    State = state;

                    // Send to captured gesture
                    if (_capturedBy != null)
                    {
                         // The captured gesture is updated first. The tracking loop skips it so it
                         // gets only one update per state.
                         _capturedBy.Update(this);
                    }

                    // Send to other tracking gestures
                    if (_trackedBy != null)
                    {
                         // The list can actually change while we're iterating (ie: from calls by the gestures to Gesture.Track()
                         // and Gesture.Untrack()), so we can't use a foreach.
                         _updatePos = 0;
                         // The count is read again on every pass because gestures may Track or
                         // Untrack during dispatch, or a nested Update may set the list to null.
                         while (_updatePos < (_trackedBy?.Count ?? 0))
                         {
                              if (_trackedBy[_updatePos] != _capturedBy)
                              {
                                   _trackedBy[_updatePos].Update(this);
                              }
                              _updatePos++;
                         }
                    }

                    // Cleanup if gesture ended
                    if (state == TouchState.Cancelled || state == TouchState.Leave)
                    {
                         // Clearing on Leave or Cancelled means this touch no longer sends updates
                         // to any gesture.
                         _capturedBy = null;
                         _trackedBy = null;
                    }
               }
               catch (Exception) when (LogException(state, wasCapturedBy, wasTrackedBy))
               {
               }
          }

          internal void CancelView(View v)
          {
               // The match includes gestures on v itself or any of its descendants. They get a
               // Cancelled update, but stay captured or tracked.
               if (_capturedBy != null && v.IsSuperviewOrSame(_capturedBy.View))
               {
                    CancelGesture(_capturedBy);
               }

               if (_trackedBy != null)
               {
                    for (int i = _trackedBy.Count - 1; i >= 0; i--)
                    {
                         if (v.IsSuperviewOrSame(_trackedBy[i].View))
                         {
                              CancelGesture(_trackedBy[i]);
                         }
                    }
               }
          }

          private void CancelGesture(Gesture g)
          {
               // The state is only Cancelled for the duration of one gesture's Update, then
               // restored, so the rest of the touch goes on as before.
               var oldState = State;
               State = TouchState.Cancelled;
               g.Update(this);
               State = oldState;
          }

          /// <summary>
          /// Determines if the touch has exceeded the drag area for new drags
          /// </summary>
          public bool HasMoved
          {
               get
               {
                    // Once moved, always moved. The flag latches, so coming back near the origin
                    // still reports true.
                    if (!_hasMoved)
                    {
                         int dragArea = Kind == TouchKind.Touch ? SystemMetrics.TouchDragArea: SystemMetrics.DragArea;
                         // The drag area is given in logical units and scaled to pixels. For
                         // example, an area of 4 at a scale of 1.5 gives 6 pixels.
                         dragArea = (int)Math.Round(dragArea * ViewHost.DpiScale);

                         // Each axis is checked on its own, so the threshold forms a square, not a
                         // circle.
                         if (Math.Abs(HostPixels.X - OriginHostPixels.X) > dragArea || Math.Abs(HostPixels.Y - OriginHostPixels.Y) > dragArea)
                              _hasMoved = true;
                    }
                    return _hasMoved;
               }
          }

          bool LogException(TouchState state, Gesture wasCapturedBy, Gesture[] wasTrackedBy)
          {
               Log.WriteLine($"Exception updating touch {state}:");
               if (_capturedBy != null)
               {
                    Log.WriteLine("  captured by:");
                    Log.WriteLine("    " + _capturedBy?.View.DebugString());
               }
               if (wasCapturedBy != null)
               {
                    Log.WriteLine("  was captured by:");
                    Log.WriteLine("    " + wasCapturedBy?.View.DebugString());
               }
               if (_trackedBy != null && _trackedBy.Count != 0)
               {
                    Log.WriteLine("  tracked by:");
                    foreach (var g in _trackedBy)
                    {
                         Log.WriteLine("    " + g.View.DebugString());
                    }
               }
               if (wasTrackedBy != null && wasTrackedBy.Length != 0)
               {
                    Log.WriteLine("  was tracked by:");
                    foreach (var g in wasTrackedBy)
                    {
                         Log.WriteLine("    " + g.View.DebugString());
                    }
               }
               return false;
          }
     }
}
