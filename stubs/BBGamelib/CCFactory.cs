// Stand-in for BBGamelib's CCFactory and CCFactoryGear: GameObjects ("gears") by category, carrying the components registered for it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BBGamelib
{
	public class CCFactoryGear
	{
		public GameObject gameObject;
		public Component[] components;

		public CCFactoryGear(GameObject gameObject, Component[] components)
		{
			this.gameObject = gameObject;
			this.components = components;
		}
	}

	public class CCFactory
	{
		internal const string kNodeCategory = "CCNode";
		internal const string kSpriteCategory = "CCSprite";
		internal const string kLabelCategory = "CCLabelTTF";

		static CCFactory _instance;

		public static CCFactory Instance
		{
			get
			{
				if (_instance == null)
					_instance = new CCFactory();
				return _instance;
			}
		}

		readonly Dictionary<string, Type[]> _gearTypes = new Dictionary<string, Type[]>();

		// In Unity these fill pools of gears in the scene when it is built; here they register the categories and
		// their component types, and gears are made when taken. (Nodes draw nothing here: their gears carry no renderer.)
		public void generateNodeGearsInEditMode(int count)
		{
			generateGearsInEditMode(kNodeCategory, new Type[0], count);
		}

		public void generateSpriteGearsInEditMode(int count)
		{
			generateGearsInEditMode(kSpriteCategory, new Type[0], count);
		}

		public void generateLabelGearsInEditMode(int count)
		{
			generateGearsInEditMode(kLabelCategory, new Type[0], count);
		}

		public void generateGearsInEditMode(string category, Type[] componentTypes, int count)
		{
			if (category == null)
				return;
			_gearTypes[category] = componentTypes ?? new Type[0];
		}

		// A new GameObject named after the category, with one component of each registered type (in that order).
		public CCFactoryGear takeGear(string category)
		{
			Type[] types;
			if (category == null || !_gearTypes.TryGetValue(category, out types))
				types = new Type[0];
			GameObject go = new GameObject(category ?? "gear");
			Component[] components = new Component[types.Length];
			for (int i = 0; i < types.Length; i++)
				components[i] = go.AddComponent(types[i]);
			return new CCFactoryGear(go, components);
		}

		// The gear's GameObject is destroyed (there is no pool to keep it in).
		public void recycleGear(string category, CCFactoryGear gear)
		{
			if (gear == null || gear.gameObject == null)
				return;
			UnityEngine.Object.Destroy(gear.gameObject);
		}
	}
}
