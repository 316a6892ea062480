using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
	/// <summary>
	/// This class keeps track of the set of active popup windows.
	/// </summary>
	/// <remarks>
	/// It uses the input routing mechanism to intercept all input events
	/// and if any popups are being tracked, it will hide all the popups if
	/// an event lands outside any of them.
	/// </remarks>
	internal class PopupTracking : IInputHandler
	{

		public PopupTracking()
		{
		}

		// Set the current tracked popup
		public void Track(ITrackablePopupWindow popup)
		{
			// Return if already tracking the specified popup
			if (ActivePopup == popup)
				return;

			// Hide any other popups
			bool firstPopup = false;
			// Pops popups from the top of the stack until it reaches the new popup or its owner,
			// so the owner chain stays open. Only the first popup hidden is sent OnDeactivate.
			while (_trackedPopups.Count > 0)
			{
				// Get the top popup
				var sub = _trackedPopups[_trackedPopups.Count - 1];

				// Does it match the new popup being tracked?
				if (sub == popup)
					break;

				// Does it match the owner?
				if (sub == popup?.Owner)
					break;

				 // Remove captured popup
				if (sub == _capturedPopup)
					_capturedPopup = null;

				// Remove  popup
				_trackedPopups.RemoveAt(_trackedPopups.Count - 1);

				// Remove from last popup cache
				if (_lastPopupFromPoint == sub)
				{
					_lastPopupFromPoint = null;
				}

				// Hide it
				sub.Hide();

				// Any popup hidden has already had its deactivate call, so the surviving top popup
				// is not deactivated again.
				if (!firstPopup)
				{
					// Send the deactivate message
					sub.OnDeactivate();
					firstPopup = true;
				}
			}

			// Deactivate the top-most remaining popup
			if (firstPopup==false && _trackedPopups.Count > 0)
			{
				_trackedPopups[_trackedPopups.Count - 1].OnDeactivate();
			}

			// Add new popup to the list of tracked popups
			if (popup!=null)
			{
				// Add to list of tracked popups
				if (ActivePopup != popup)
				{
					_trackedPopups.Add(popup);

					// Make sure the popup is visible
					popup.Show();
				}

				// Mark it as active
				popup.OnActivate();
			}

			// Set the new input interceptor
			if (_trackedPopups.Count>0)
				Application.InputFilter = this;
			else
				Application.InputFilter = null;
		}

		public ITrackablePopupWindow ActivePopup
		{
			// The last tracked popup is the top-most and active one.
			get => _trackedPopups.Count > 0 ? _trackedPopups[_trackedPopups.Count - 1] : null;
		}

		public void CapturePointerEvents(ITrackablePopupWindow popup)
		{
			if (_capturedPopup == popup)
				return;

			// The previously captured popup is cancelled before capture passes to another popup.
			if (_capturedPopup != null)
				_capturedPopup.CancelMode();

			_capturedPopup = popup;
		}

		public void ReleasePointerEvents(PopupWindow popup)
		{
			if (_capturedPopup == popup)
				_capturedPopup = null;
		}

		public bool IsTracking(ITrackablePopupWindow popup)
		{
			return _trackedPopups.IndexOf(popup) >= 0;
		}

		ITrackablePopupWindow PopupFromPoint(int pointerId, ScreenCoord coord)
		{
			// If capturing events to a window, return that
			if (_capturedPopup != null)
				return _capturedPopup;

			// Check each popup to see if the point contained in it
			for (int i = _trackedPopups.Count - 1; i >= 0; i--)
			{
				if (_trackedPopups[i].Contains(coord))
					return _trackedPopups[i];
			}

			// Point isn't contained in any popups
			return null;
		}

		bool IsPointInAnchorRect(ScreenCoord coord)
		{
			// Check the bottom-most popup's anchor rectangle
			if (_trackedPopups.Count > 0)
			{
				// Only the first tracked popup's anchor is checked, since deeper popups are opened
				// from it.
				return _trackedPopups[0].IsInAnchorRect(coord);
			}
			return false;
		}

		bool IInputHandler.OnKeyEvent(Key key)
		{
			if (key.IsPress)
			{
				switch (key.KeyCode)
				{
					case KeyCode.Escape:
						// Escape closes the top popup and falls back to its owner. A null owner
						// closes every popup.
						Track(ActivePopup.Owner);
						return true;
				}
			}

			// All keys are consumed while popups are tracked.
			ActivePopup.OnKey(key);
			return true;
		}

		bool IInputHandler.OnPointerEvent(PointerEvent pev, int pointerId, ScreenCoord coord)
		{
			// Work out the popup window under the pointer and track it
			var targetPopup = PopupFromPoint(pointerId, coord);
			if (targetPopup != _lastPopupFromPoint)
			{
				if (_lastPopupFromPoint != null)
				{
					_lastPopupFromPoint.OnMouseEnterLeave(false);
				}

				_lastPopupFromPoint = targetPopup;

				if (_lastPopupFromPoint != null)
				{
					_lastPopupFromPoint.OnMouseEnterLeave(true);
				}
			}

			// If pointer activation and pointer not over any popup, then cancel all popups
			if (targetPopup == null)
			{
				switch (pev)
				{
					case PointerEvent.PrimaryDown:
					case PointerEvent.AltDown:
					case PointerEvent.PrimaryDouble:
					{
						// Check the point isn't in the anchor rect before canceling the popups
						var inAnchorRect = IsPointInAnchorRect(coord);
						Track(null);

						// When this function returns false, the point will be delivered to
						// the window below it.  We don't want this for clicks in the popup's
						// anchor window.
						return inAnchorRect;
					}
				}
				
			}

			// Forward the input event to the target popup
			targetPopup?.OnPointer(pev, pointerId, coord);

			return true;
		}

		void IInputHandler.OnMouseEnterLeave(bool enter)
		{
		}

		bool IInputHandler.OnWheelEvent(ScreenCoord coord, Vector wheel)
		{
			// Wheel events carry no pointer id, so a placeholder id is passed.
			var targetPopup = PopupFromPoint(0x10000000, coord);
			targetPopup?.OnWheel(coord, wheel);
			return true;
		}

		void IInputHandler.OnCancelMode()
		{
			Track(null);
		}

		private ITrackablePopupWindow _capturedPopup;
		private ITrackablePopupWindow _lastPopupFromPoint;
		List<ITrackablePopupWindow> _trackedPopups = new List<ITrackablePopupWindow>();
		public static PopupTracking Instance=new PopupTracking();
	}
}
