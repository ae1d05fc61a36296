// Stand-in for BBGamelib's NSNotificationCenter/NSNotification (Cocoa-style notifications): observers by name and sender.
using System;
using System.Collections.Generic;

namespace BBGamelib
{
	public class NSNotification
	{
		public readonly string name;
		public readonly object sender;
		public readonly object userInfo;

		public NSNotification(string name, object sender, object userInfo)
		{
			this.name = name;
			this.sender = sender;
			this.userInfo = userInfo;
		}
	}

	public class NSNotificationCenter
	{
		class Observation
		{
			public object observer;
			public Action<NSNotification> handler;
			public string name;		// null: every name
			public object sender;	// null: any sender
		}

		static NSNotificationCenter _defaultCenter;
		public static NSNotificationCenter defaultCenter
		{
			get
			{
				if (_defaultCenter == null)
					_defaultCenter = new NSNotificationCenter();
				return _defaultCenter;
			}
		}

		readonly List<Observation> _observations = new List<Observation>();

		public void addObserver(object observer, Action<NSNotification> handler, string name)
		{
			addObserver(observer, handler, name, null);
		}

		public void addObserver(object observer, Action<NSNotification> handler, string name, object sender)
		{
			if (handler == null)
				return;
			Observation o = new Observation();
			o.observer = observer;
			o.handler = handler;
			o.name = name;
			o.sender = sender;
			_observations.Add(o);
		}

		public void removeObserver(object observer)
		{
			_observations.RemoveAll(o => ReferenceEquals(o.observer, observer));
		}

		public void postNotification(string name, object sender)
		{
			postNotification(name, sender, null);
		}

		public void postNotification(string name, object sender, object userInfo)
		{
			NSNotification n = new NSNotification(name, sender, userInfo);
			// handlers may add or remove observers while the notification is delivered
			Observation[] list = _observations.ToArray();
			foreach (Observation o in list)
			{
				if (!_observations.Contains(o))
					continue;
				if (o.name != null && o.name != name)
					continue;
				if (o.sender != null && !ReferenceEquals(o.sender, sender))
					continue;
				o.handler(n);
			}
		}
	}
}
