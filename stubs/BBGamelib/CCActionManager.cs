// Stand-in for BBGamelib's CCActionManager (cocos2d v2; internal here): the running actions of each target, stepped each tick, pausable by target.
using System.Collections.Generic;

namespace BBGamelib
{
	internal class CCActionManager
	{
		class Element
		{
			public object target;
			public bool paused;
			public List<CCAction> actions = new List<CCAction>();
			public int actionIndex;
			public CCAction currentAction;
			public bool currentActionSalvaged;
		}

		readonly List<Element> _elements = new List<Element>();
		readonly Dictionary<object, Element> _byTarget = new Dictionary<object, Element>();

		Element element(object target)
		{
			Element e;
			return (target != null && _byTarget.TryGetValue(target, out e)) ? e : null;
		}

		public void addAction(CCAction action, CCNode target, bool paused)
		{
			if (action == null || target == null)
				return;
			Element e = element(target);
			if (e == null)
			{
				e = new Element();
				e.target = target;
				e.paused = paused;
				_elements.Add(e);
				_byTarget[target] = e;
			}
			NSUtils.Assert(!e.actions.Contains(action), "runAction: Action already running");
			e.actions.Add(action);
			action.startWithTarget(target);
		}

		public void removeAllActionsFromTarget(object target)
		{
			Element e = element(target);
			if (e == null)
				return;
			if (e.currentAction != null && e.actions.Contains(e.currentAction))
				e.currentActionSalvaged = true;
			e.actions.Clear();
			e.actionIndex = -1;
			removeElement(e);
		}

		public void removeActionByTag(int tag, object target)
		{
			Element e = element(target);
			if (e == null)
				return;
			for (int i = 0; i < e.actions.Count; i++)
			{
				if (e.actions[i].tag == tag)
				{
					removeActionAt(e, i);
					return;
				}
			}
		}

		public void pauseTarget(object target)
		{
			Element e = element(target);
			if (e != null)
				e.paused = true;
		}

		public void resumeTarget(object target)
		{
			Element e = element(target);
			if (e != null)
				e.paused = false;
		}

		void removeActionAt(Element e, int i)
		{
			CCAction a = e.actions[i];
			if (a == e.currentAction && !e.currentActionSalvaged)
				e.currentActionSalvaged = true;
			e.actions.RemoveAt(i);
			if (e.actionIndex >= i)
				e.actionIndex--;
			if (e.actions.Count == 0)
				removeElement(e);
		}

		void removeElement(Element e)
		{
			_elements.Remove(e);
			Element cur;
			if (_byTarget.TryGetValue(e.target, out cur) && cur == e)
				_byTarget.Remove(e.target);
		}

		public void update(float dt)
		{
			Element[] elements = _elements.ToArray();
			foreach (Element e in elements)
			{
				if (e.paused || element(e.target) != e)
					continue;
				for (e.actionIndex = 0; e.actionIndex < e.actions.Count; e.actionIndex++)
				{
					CCAction a = e.actions[e.actionIndex];
					e.currentAction = a;
					e.currentActionSalvaged = false;
					a.step(dt);
					if (!e.currentActionSalvaged && a.isDone)
					{
						a.stop();
						int i = e.actions.IndexOf(a);
						if (i >= 0)
							removeActionAt(e, i);
					}
					e.currentAction = null;
					// When a step pauses this target, its remaining actions wait until it resumes;
					// cocos2d v2 checks paused only before a target's loop and steps all of its
					// actions that tick.
					if (e.paused)
						break;
				}
			}
		}
	}
}
