// Stand-in for BBGamelib's CCScheduler/CCTimer (cocos2d v2; internal here) and the BBGamelib.scheduler TICK_IMP delegate: timers with interval, repeat and delay.
using System.Collections.Generic;

namespace BBGamelib.scheduler
{
	public delegate void TICK_IMP(float dt);
}

namespace BBGamelib
{
	using BBGamelib.scheduler;

	internal class CCScheduler
	{
		public const uint kCCRepeatForever = uint.MaxValue - 1;

		class Timer
		{
			public TICK_IMP selector;
			public float interval;
			public float elapsed = -1;
			public bool runForever;
			public bool useDelay;
			public uint timesExecuted;
			public uint repeat;		// fires repeat + 1 times in all
			public float delay;
		}

		class Element
		{
			public object target;
			public bool paused;
			public List<Timer> timers = new List<Timer>();
			public int timerIndex;
		}

		readonly List<Element> _elements = new List<Element>();
		readonly Dictionary<object, Element> _byTarget = new Dictionary<object, Element>();


		Element element(object target)
		{
			Element e;
			return _byTarget.TryGetValue(target, out e) ? e : null;
		}

		public void schedule(TICK_IMP selector, object target, float interval, uint repeat, bool paused, float delay)
		{
			if (selector == null || target == null)
				return;
			Element e = element(target);
			// An existing entry keeps its paused state and the paused argument is ignored, where
			// cocos2d v2 asserts that the two match.
			if (e == null)
			{
				e = new Element();
				e.target = target;
				e.paused = paused;
				_elements.Add(e);
				_byTarget[target] = e;
			}
			foreach (Timer t in e.timers)
			{
				if (t.selector.Equals(selector))
				{
					// already scheduled: only the interval changes (as cocos2d)
					t.interval = interval;
					return;
				}
			}
			Timer timer = new Timer();
			timer.selector = selector;
			timer.interval = interval;
			timer.repeat = repeat;
			timer.runForever = repeat == kCCRepeatForever;
			timer.delay = delay;
			timer.useDelay = delay > 0;
			e.timers.Add(timer);
		}

		public void unschedule(TICK_IMP selector, object target)
		{
			if (selector == null || target == null)
				return;
			Element e = element(target);
			if (e == null)
				return;
			for (int i = 0; i < e.timers.Count; i++)
			{
				if (e.timers[i].selector.Equals(selector))
				{
					removeTimerAt(e, i);
					break;
				}
			}
		}

		void removeTimer(object target, Timer t)
		{
			Element e = element(target);
			if (e == null)
				return;
			int i = e.timers.IndexOf(t);
			if (i >= 0)
				removeTimerAt(e, i);
		}

		void removeTimerAt(Element e, int i)
		{
			e.timers.RemoveAt(i);
			if (e.timerIndex >= i)
				e.timerIndex--;
			if (e.timers.Count == 0)
				removeElement(e);
		}

		public void unscheduleAllForTarget(object target)
		{
			if (target == null)
				return;
			Element e = element(target);
			if (e == null)
				return;
			e.timers.Clear();
			e.timerIndex = -1;
			removeElement(e);
		}

		public void pauseTarget(object target)
		{
			Element e = target == null ? null : element(target);
			if (e != null)
				e.paused = true;
		}

		public void resumeTarget(object target)
		{
			Element e = target == null ? null : element(target);
			if (e != null)
				e.paused = false;
		}

		void removeElement(Element e)
		{
			_elements.Remove(e);
			Element cur;
			if (_byTarget.TryGetValue(e.target, out cur) && cur == e)
				_byTarget.Remove(e.target);
		}

		// One tick: the running actions first (cocos2d runs the action manager at system priority), then the timers.
		public void update(float dt)
		{
			// dt reaches actions and timers unscaled; cocos2d v2 first multiplies it by the
			// scheduler's timeScale, which this stub lacks.
			CCDirector.sharedDirector.actionManager.update(dt);

			Element[] elements = _elements.ToArray();
			foreach (Element e in elements)
			{
				if (e.paused || element(e.target) != e)
					continue;
				for (e.timerIndex = 0; e.timerIndex < e.timers.Count; e.timerIndex++)
				{
					Timer t = e.timers[e.timerIndex];
					updateTimer(t, e.target, dt);
					// When a selector pauses this target, its remaining timers wait until it
					// resumes; cocos2d v2 still runs them this tick.
					if (e.paused)
						break;
				}
			}
		}

		void updateTimer(Timer t, object target, float dt)
		{
			if (t.elapsed == -1)
			{
				t.elapsed = 0;
				t.timesExecuted = 0;
				return;
			}
			if (t.runForever && !t.useDelay)
			{
				// standard timer
				t.elapsed += dt;
				if (t.elapsed >= t.interval)
				{
					float e = t.elapsed;
					t.elapsed = 0;
					t.selector(e);
				}
				return;
			}
			// timer with repeat and/or delay
			t.elapsed += dt;
			if (t.useDelay)
			{
				if (t.elapsed >= t.delay)
				{
					float e = t.elapsed;
					t.elapsed = t.elapsed - t.delay;
					t.timesExecuted++;
					t.useDelay = false;
					t.selector(e);
				}
			}
			else if (t.elapsed >= t.interval)
			{
				float e = t.elapsed;
				t.elapsed = 0;
				t.timesExecuted++;
				t.selector(e);
			}
			if (!t.runForever && t.timesExecuted > t.repeat)
				removeTimer(target, t);
		}
	}
}
