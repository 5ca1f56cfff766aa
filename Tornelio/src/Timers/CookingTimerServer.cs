/*
 * Holds the active cooking timers, indexed by title (at most two per title) and by id, and raises
 * events when timers are added, elapse, are dismissed or are snoozed. A BackgroundWorker polls
 * every 250 ms and raises TimerElapsed for each expired timer on every pass, so an expired timer
 * keeps firing until it is dismissed or snoozed. The worker starts when a timer is added or
 * snoozed and is cancelled once no titles remain. Changes to both dictionaries are made under
 * _TimerLock, but the public getters return the live dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Android.Util;

namespace Tornelio.Timers
{
	public class CookingTimerServer
	{
		private Dictionary<int, CookingTimer> _TimersById;
		private Dictionary<string, List<CookingTimer>> _Timers;
		private object _TimerLock = new object();
		public Dictionary<string, List<CookingTimer>> Timers
		{
			get
			{
				lock (_TimerLock)
				{
					return _Timers;
				}
			}
		}

		public Dictionary<int, CookingTimer> TimersById
		{
			get 
			{
				lock (_TimerLock)
				{
					return _TimersById;
				}
			}
		}

		public bool HasExpiredTimers
		{
			get
			{
				foreach (var key in Timers.Keys)
				{
					foreach (var t in Timers[key])
					{
						if (t.Expired)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		public CookingTimer NextExpiringTimer
		{
			get
			{
				lock (_TimerLock)
				{
					// Picks the timer with the least remaining time, which may be negative for
					// expired ones; ties keep the first found, and the result is null when there
					// are no timers.
					CookingTimer expiring = null;

					foreach (var key in Timers.Keys)
					{
						foreach (var t in Timers[key])
						{
							if (expiring == null)
							{
								expiring = t;
							}
							else
							{
								if (t.Remaining.TotalMilliseconds < expiring.Remaining.TotalMilliseconds)
								{
									expiring = t;
								}
							}
						}
					}
					return expiring;
				}
			}
		}

		private BackgroundWorker TimerWorker { get; set; }

		public CookingTimerServer()
		{
			_TimersById = new Dictionary<int,CookingTimer>();
			_Timers = new Dictionary<string, List<CookingTimer>>();
			TimerWorker = new BackgroundWorker();
			TimerWorker.WorkerSupportsCancellation = true;
			TimerWorker.DoWork += new DoWorkEventHandler(TimerWorker_DoWork);
			TimerWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TimerWorker_RunWorkerCompleted);
		}

		public event CookingTimerEvent TimerAdded;
		public event CookingTimerEvent TimerElapsed;
		public event CookingTimerEvent TimerDismissed;
		public event CookingTimerEvent TimerSnoozed;

		private void TimerWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// TimerElapsed handlers run on the worker thread while _TimerLock is held; the sleep
			// is outside the lock so other calls can change timers between passes.
			while (!TimerWorker.CancellationPending)
			{
				lock (_TimerLock)
				{
					foreach (var key in _Timers.Keys)
					{
						foreach (var t in _Timers[key])
						{
							if (t.Expired && TimerElapsed != null)
							{
								TimerElapsed(t);
							}
						}
					}
				}
				Thread.Sleep(250);
			}
		}

		// Starts the worker again when timers are left, such as one added after the last was dismissed while the worker was still ending.
		private void TimerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (Timers.Count > 0)
				TimerWorker.RunWorkerAsync();
		}

		public CookingTimer AddTimer(string title, DateTime endTime)
		{
			var timer = CookingTimer.Create();
			timer.Title = title;
			timer.EndTime = endTime;

			lock (_TimerLock)
			{
				// A title groups up to two timers, so a third "Pasta" timer gets null and no
				// event; the id from Create is used up even then.
				if (!_Timers.ContainsKey(title))
				{
					_Timers.Add(title, new List<CookingTimer>());
				}
				if (_Timers[title].Count < 2)
				{
					_Timers[title].Add(timer);
					_TimersById.Add(timer.Id, timer);
				}
				else
				{
					return null;
				}
			}

			if (TimerAdded != null)
				TimerAdded(timer);

			// Starts the worker only when it is idle; if it is still ending after a cancel, its
			// completion handler restarts it.
			if (!TimerWorker.IsBusy)
				TimerWorker.RunWorkerAsync();
			return timer;
		}

		public void ResetAllTimers()
		{
			// Timers are copied out first because DismissTimer changes the dictionaries being
			// iterated.
			List<CookingTimer> timers = new List<CookingTimer>();
			foreach (var key in Timers.Keys)
			{
				foreach (var t in Timers[key])
				{
					timers.Add(t);
				}
			}

			foreach (var t in timers)
			{
				DismissTimer(t);
			}
		}

		public CookingTimer AddTimer(string title, TimeSpan time)
		{
			return AddTimer(title, DateTime.Now.Add(time));
		}

		public void DismissTimer(CookingTimer timer)
		{
			lock (_TimerLock)
			{
				if (_Timers.ContainsKey(timer.Title) && _Timers[timer.Title].Contains(timer))
				{
					_Timers[timer.Title].Remove(timer);

					// Empty title lists are removed, so Timers.Count counts titles with timers,
					// which is what stops the worker below.
					if (_Timers[timer.Title].Count == 0)
					{
						_Timers.Remove(timer.Title);
					}		
				}
			
				// The id entry is removed and TimerDismissed is raised even when the timer was not
				// in its title list.
				_TimersById.Remove(timer.Id);
			}

			if (TimerDismissed != null)
				TimerDismissed(timer);

			if (Timers.Count == 0)
			{
				TimerWorker.CancelAsync();
			}
		}

		public void SnoozeTimer(CookingTimer timer, TimeSpan time)
		{
			// Changes the end time on the timer itself and puts it back into its title list if it
			// was removed, without the two-per-title limit; the id index is not touched.
			timer.EndTime = DateTime.Now.Add(time);
			lock (_TimerLock)
			{
				if (!_Timers.ContainsKey(timer.Title))
				{
					_Timers.Add(timer.Title, new List<CookingTimer>());
				}
				if (!_Timers[timer.Title].Contains(timer))
				{
					_Timers[timer.Title].Add(timer);
				}
			}

			if (TimerSnoozed != null)
				TimerSnoozed(timer);

			if (!TimerWorker.IsBusy)
				TimerWorker.RunWorkerAsync();
		}

		public void Start()
		{
			
		}

		public void Stop()
		{
			
		}
	}
}
