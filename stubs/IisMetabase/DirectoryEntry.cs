// Stands in for IIS's metabase as ADSI shows it (System.DirectoryServices' IIS:// provider), which can't be had here.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
	/// <summary>
	/// A node of the metabase. The metabase is an XML file, named by the environment variable IIS_METABASE or else
	/// metabase.xml in the working folder: each node an element named by its schema class, with a Name attribute and
	/// its properties as attributes.
	/// </summary>
	public class DirectoryEntry : IDisposable
	{
		private string _path;
		private XmlElement _node;

		public DirectoryEntry(string path)
		{
			_path = path;
		}

		internal DirectoryEntry(XmlElement node)
		{
			_node = node;
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(Node); }
		}

		public PropertyCollection Properties
		{
			get { return new PropertyCollection(Node); }
		}

		public object Invoke(string methodName, params object[] args)
		{
			XmlElement node = Node;
			switch (methodName)
			{
				case "AppCreate":
					node.SetAttribute("AppRoot", MetabasePath(node));
					node.SetAttribute("AppIsolated", Convert.ToBoolean(args[0]) ? "0" : "1");
					break;
				case "AppUnload":
					break;
				case "AppDelete":
					node.RemoveAttribute("AppRoot");
					node.RemoveAttribute("AppIsolated");
					break;
				case "Delete":
					node.RemoveChild(Children.Find((string)args[1], (string)args[0]).Node);
					break;
				default:
					throw new COMException("Unknown name: " + methodName);
			}
			return null;
		}

		// A node of the file holds no handle to release.
		public void Dispose()
		{
		}

		public void CommitChanges()
		{
			Node.OwnerDocument.Save(MetabaseFile);
		}

		// Like ADSI, the path is bound on first use, not when the entry is made.
		internal XmlElement Node
		{
			get
			{
				if (_node == null)
					_node = Bind(_path);
				return _node;
			}
		}

		private static string MetabaseFile
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("IIS_METABASE");
				return String.IsNullOrEmpty(file) ? "metabase.xml" : file;
			}
		}

		private static XmlElement Bind(string path)
		{
			string[] parts = path.Substring(path.IndexOf("//") + 2).Split('/');
			if (!path.StartsWith("IIS://") || parts[0] != "localhost")
				throw new COMException("The RPC server is unavailable: " + path);
			XmlElement node = Load().DocumentElement;
			for (int i = 1; i < parts.Length; i++)
				node = new DirectoryEntries(node).Find(parts[i], null).Node;
			return node;
		}

		private static XmlDocument Load()
		{
			XmlDocument metabase = new XmlDocument();
			if (File.Exists(MetabaseFile))
			{
				metabase.Load(MetabaseFile);
				return metabase;
			}
			// A new server: the web service holding site 1 and its Root virtual directory.
			XmlElement computer = metabase.CreateElement("IIsComputer");
			computer.SetAttribute("Name", "LM");
			metabase.AppendChild(computer);
			new DirectoryEntries(computer).Add("W3SVC", "IIsWebService").Children.Add("1", "IIsWebServer").Children.Add("Root", "IIsWebVirtualDir");
			return metabase;
		}

		// The node's path in the metabase, such as /LM/W3SVC/1/Root/shop.
		private static string MetabasePath(XmlNode node)
		{
			string path = "";
			for (; node is XmlElement; node = node.ParentNode)
				path = "/" + ((XmlElement)node).GetAttribute("Name") + path;
			return path;
		}
	}

	public class DirectoryEntries
	{
		private XmlElement _parent;

		internal DirectoryEntries(XmlElement parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// The child of that name and, unless schemaClassName is null, of that schema class.
		/// </summary>
		public DirectoryEntry Find(string name, string schemaClassName)
		{
			foreach (XmlNode child in _parent.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null && element.GetAttribute("Name") == name && (schemaClassName == null || element.Name == schemaClassName))
					return new DirectoryEntry(element);
			}
			throw new COMException("The system cannot find the path specified: " + name);
		}

		public DirectoryEntry Add(string name, string schemaClassName)
		{
			foreach (XmlNode child in _parent.ChildNodes)
				if (child is XmlElement && ((XmlElement)child).GetAttribute("Name") == name)
					throw new COMException("Cannot create a file when that file already exists: " + name);
			XmlElement element = _parent.OwnerDocument.CreateElement(schemaClassName);
			element.SetAttribute("Name", name);
			_parent.AppendChild(element);
			return new DirectoryEntry(element);
		}
	}

	public class PropertyCollection
	{
		private XmlElement _node;

		internal PropertyCollection(XmlElement node)
		{
			_node = node;
		}

		public PropertyValueCollection this[string propertyName]
		{
			get { return new PropertyValueCollection(_node, propertyName); }
		}
	}

	/// <summary>
	/// The values of one property; the metabase file holds one value a property.
	/// </summary>
	public class PropertyValueCollection
	{
		private XmlElement _node;
		private string _name;

		internal PropertyValueCollection(XmlElement node, string name)
		{
			_node = node;
			_name = name;
		}

		public object this[int index]
		{
			get
			{
				if (index != 0)
					throw new ArgumentOutOfRangeException("index");
				return _node.HasAttribute(_name) ? _node.GetAttribute(_name) : null;
			}
			set
			{
				if (index != 0)
					throw new ArgumentOutOfRangeException("index");
				_node.SetAttribute(_name, Convert.ToString(value));
			}
		}
	}
}
