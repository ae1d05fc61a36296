// Stand-in for BBGamelib's CCTMXParser, CCTMXMap, CCTMXObjectGroup and CCTMXTile: reads a Tiled TMX map (XML) from Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace BBGamelib
{
	public class CCTMXTile
	{
		// column from the left and row from the top, both from 0
		public int col;
		public int row;
		// file name of the tile image of the object's gid (null for an object without gid)
		public string file;
		internal readonly Dictionary<string, string> properties = new Dictionary<string, string>();

		// null when the object has no such property
		public string getProperty(string name)
		{
			string v;
			return (name != null && properties.TryGetValue(name, out v)) ? v : null;
		}
	}

	public class CCTMXObjectGroup
	{
		public string name;
		public readonly List<CCTMXTile> objects = new List<CCTMXTile>();
	}

	public class CCTMXMap
	{
		public int rows;
		public int cols;
		internal readonly Dictionary<string, string> properties = new Dictionary<string, string>();
		internal readonly List<CCTMXObjectGroup> objectGroups = new List<CCTMXObjectGroup>();

		// null when the map has no such property
		public string getProperty(string name)
		{
			string v;
			return (name != null && properties.TryGetValue(name, out v)) ? v : null;
		}

		// null when the map has no group of that name
		public CCTMXObjectGroup getObjectGroup(string name)
		{
			foreach (CCTMXObjectGroup g in objectGroups)
				if (g.name == name)
					return g;
			return null;
		}
	}

	public static class CCTMXParser
	{
		const uint kFlipFlags = 0xE0000000;

		// "Maps/1.txt" reads Resources/Maps/1.*. Null (with an error logged) when the resource is missing or not a map.
		// Tiled gives a tile object's x,y at its bottom-left corner, y growing downwards:
		// col = floor(x / tilewidth), row = floor(y / tileheight) - 1.
		public static CCTMXMap Parse(string resourcePath)
		{
			string xml = FileUtils.ReadTextFileFromResources(resourcePath);
			if (xml == null)
			{
				CCDebug.Error("CCTMXParser: map not found in Resources: {0}", resourcePath);
				return null;
			}
			XElement root;
			try
			{
				root = XDocument.Parse(xml).Root;
			}
			catch (System.Xml.XmlException e)
			{
				CCDebug.Error("CCTMXParser: {0} is not XML: {1}", resourcePath, e.Message);
				return null;
			}
			if (root == null || root.Name.LocalName != "map")
			{
				CCDebug.Error("CCTMXParser: {0} is not a TMX map", resourcePath);
				return null;
			}

			CCTMXMap map = new CCTMXMap();
			map.cols = intAttr(root, "width");
			map.rows = intAttr(root, "height");
			float tileW = floatAttr(root, "tilewidth");
			float tileH = floatAttr(root, "tileheight");
			readProperties(root, map.properties);

			Dictionary<int, string> gidFiles = new Dictionary<int, string>();
			foreach (XElement ts in root.Elements("tileset"))
			{
				int firstgid = intAttr(ts, "firstgid");
				foreach (XElement tile in ts.Elements("tile"))
				{
					XElement image = tile.Element("image");
					if (image != null)
						gidFiles[firstgid + intAttr(tile, "id")] = fileName((string)image.Attribute("source"));
				}
				// a tileset of one image: every gid of the set names that image
				XElement setImage = ts.Element("image");
				if (setImage != null)
				{
					int count = intAttr(ts, "tilecount");
					string file = fileName((string)setImage.Attribute("source"));
					for (int i = 0; i < Math.Max(count, 1); i++)
						if (!gidFiles.ContainsKey(firstgid + i))
							gidFiles[firstgid + i] = file;
				}
			}

			foreach (XElement og in root.Elements("objectgroup"))
			{
				CCTMXObjectGroup group = new CCTMXObjectGroup();
				group.name = (string)og.Attribute("name");
				foreach (XElement obj in og.Elements("object"))
				{
					CCTMXTile t = new CCTMXTile();
					float x = floatAttr(obj, "x");
					float y = floatAttr(obj, "y");
					t.col = tileW > 0 ? (int)Math.Floor(x / tileW) : 0;
					t.row = tileH > 0 ? (int)Math.Floor(y / tileH) - 1 : 0;
					string gidText = (string)obj.Attribute("gid");
					uint gid;
					if (gidText != null && uint.TryParse(gidText, NumberStyles.Integer, CultureInfo.InvariantCulture, out gid))
					{
						string file;
						if (gidFiles.TryGetValue((int)(gid & ~kFlipFlags), out file))
							t.file = file;
					}
					readProperties(obj, t.properties);
					group.objects.Add(t);
				}
				map.objectGroups.Add(group);
			}
			return map;
		}

		static void readProperties(XElement owner, Dictionary<string, string> into)
		{
			XElement props = owner.Element("properties");
			if (props == null)
				return;
			foreach (XElement p in props.Elements("property"))
			{
				string name = (string)p.Attribute("name");
				if (name == null)
					continue;
				string value = (string)p.Attribute("value");
				into[name] = value ?? p.Value;
			}
		}

		static string fileName(string source)
		{
			if (source == null)
				return null;
			source = source.Replace('\\', '/');
			int slash = source.LastIndexOf('/');
			return slash >= 0 ? source.Substring(slash + 1) : source;
		}

		static int intAttr(XElement e, string name)
		{
			int v;
			string s = (string)e.Attribute(name);
			return (s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) ? v : 0;
		}

		static float floatAttr(XElement e, string name)
		{
			float v;
			string s = (string)e.Attribute(name);
			return (s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) ? v : 0;
		}
	}
}
