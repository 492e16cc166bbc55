/*
 * Wraps the Xamarin.Forms pan recognizer and re-raises each pan update as ResetPanUpdatedEventArgs
 * carrying an IsMainGesture flag. On Android it keeps active pans in a list keyed by gesture id,
 * and a pan is the main one when it starts while no other pan is tracked. A 100 ms timer, started
 * when the first pan is added, cancels tracked pans that have had no update for over 300 ms. The
 * timer stops once the list is empty. On other platforms every update is reported as main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls.GestureRecognizers {
	public class ResetPanGestureRecognizer : PanGestureRecognizer
	{
		public ResetPanGestureRecognizer()
		{
			base.PanUpdated += ResetPanGestureRecognizer_PanUpdated;

			if (Device.RuntimePlatform == Device.Android)
			{
				_currentGestures = new List<ResetPanGestureElement>();

				// Timer callback that sends a cancel for each unfinished pan idle for more than
				// 300 ms; returning false stops Device.StartTimer from repeating it.
				_cancelStalePans = () =>
				{
					// Iterating from the end keeps the remaining indices valid if a cancel flows
					// back through the handler and removes its entry.
					for (var i = _currentGestures.Count - 1; i >= 0; i--)
					{
						var gestureElement = _currentGestures[i];
						var time = gestureElement.Time;

                        if (time.AddMilliseconds(300) < DateTime.UtcNow &&
							gestureElement.CurrentGestureStatus != GestureStatus.Completed &&
							gestureElement.CurrentGestureStatus != GestureStatus.Canceled)
						{
							SendPanCanceled(gestureElement.Sender, gestureElement.GestureId);
						}
					}

					// The timer keeps repeating only while pans are still being tracked.
					_timerRunning = _currentGestures.Count > 0;
					return _timerRunning;
				};
			}
		}


		/// <summary>
		/// Raised for every base pan update, so subscribers get the IsMainGesture flag without
		/// handling the base event.
		/// </summary>
		public event EventHandler<ResetPanUpdatedEventArgs> PanUpdated;


		void ResetPanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
		{
			var isMainGesture = true;

			if (Device.RuntimePlatform == Device.Android)
			{
				switch (e.StatusType)
				{
					case GestureStatus.Started:
					case GestureStatus.Running:
						if (_currentGestures.Any(rpge => rpge.GestureId == e.GestureId))
						{
							var el = _currentGestures.FirstOrDefault(rpge => rpge.GestureId == e.GestureId);

							el.Time = DateTime.UtcNow;
							el.CurrentGestureStatus = e.StatusType;
							// An existing pan stays main only while it is the sole tracked one, so
							// once a second pan is added, both report false.
							el.IsMainGesture = _currentGestures.Count == 1;

							isMainGesture = el.IsMainGesture;
						}
						else
						{
							// A new pan is main only when no other pan is being tracked; for
							// example, the second finger's pan gets false.
							isMainGesture = _currentGestures.Count == 0;

							_currentGestures.Add(new ResetPanGestureElement(e.GestureId, e.StatusType, DateTime.UtcNow, sender as Element, isMainGesture));

							// The flag keeps a second timer from being scheduled while one is
							// still repeating.
							if (!_timerRunning)
							{
								_timerRunning = true;
								Device.StartTimer(new TimeSpan(0, 0, 0, 0, 100), _cancelStalePans);
							}
						}
						break;
					case GestureStatus.Completed:
					case GestureStatus.Canceled:
						if (_currentGestures.Any(rpge => rpge.GestureId == e.GestureId))
						{
							var el = _currentGestures.FirstOrDefault(rpge => rpge.GestureId == e.GestureId);

							el.Time = DateTime.UtcNow;
							el.CurrentGestureStatus = e.StatusType;

							isMainGesture = el.IsMainGesture;

							// Dropping finished pans lets the timer callback see an empty list and
							// stop.
							_currentGestures.Remove(el);
						}
						break;
					default:
						break;
				}
			}

			PanUpdated?.Invoke(sender, new ResetPanUpdatedEventArgs(e, isMainGesture));
		}


		private readonly List<ResetPanGestureElement> _currentGestures;
		private Func<bool> _cancelStalePans;
		private bool _timerRunning;
	}

	public class ResetPanUpdatedEventArgs : PanUpdatedEventArgs
	{
		public ResetPanUpdatedEventArgs(GestureStatus type, int gestureId) : base(type, gestureId)
		{

		}

		public ResetPanUpdatedEventArgs(GestureStatus type, int gestureId, double totalx, double totaly) : base(type, gestureId, totalx, totaly)
		{

		}

		/// <summary>
		/// Copies status, id and totals from the base arguments and adds the main-gesture flag.
		/// </summary>
		public ResetPanUpdatedEventArgs(PanUpdatedEventArgs eventArgs, bool isMainGesture) : base(eventArgs.StatusType, eventArgs.GestureId, eventArgs.TotalX, eventArgs.TotalY)
		{
			IsMainGesture = isMainGesture;
		}


		public bool IsMainGesture { get; private set; }
	}

	/// <summary>
	/// Per-pan record of the last status, last update time and sending element, which the timer
	/// uses to find and cancel stale pans.
	/// </summary>
	class ResetPanGestureElement
	{
		public ResetPanGestureElement(int gestureId, GestureStatus gestureStatus, DateTime time, Element sender, bool isMainGesture)
		{
			GestureId = gestureId;
			CurrentGestureStatus = gestureStatus;
			Time = time;
            Sender = sender;
			IsMainGesture = isMainGesture;
		}


		public int GestureId { get; private set; }
		public GestureStatus CurrentGestureStatus { get; set; }
		public DateTime Time { get; set; }
        public Element Sender { get; private set; }
		public bool IsMainGesture { get; set; }
	}
}
