// Part of the IDE stand-in: the toolbox (EnvDTE.ToolBox, its tabs and items) of one IDE version,
// kept in a state file so that every run of a program sees the toolbox as the runs before left
// it. The environment variable DEVENV_TOOLBOX, else toolbox.txt beside this assembly, names the
// file, and the version goes before its extension (toolbox.9.0.txt); a line per item: tab, name
// and data separated by tabs (a tab with no items has a line of its own).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;

namespace VisualStudio
{
	public class ToolBoxState : ToolBox
	{
		readonly string file;
		internal readonly List<Tab> Tabs = new List<Tab>();

		public ToolBoxState(string version)
		{
			file = Environment.GetEnvironmentVariable("DEVENV_TOOLBOX")
				?? Path.Combine(Path.GetDirectoryName(typeof(ToolBoxState).Assembly.Location), "toolbox.txt");
			file = Path.ChangeExtension(file, version + Path.GetExtension(file));
			if (!File.Exists(file))
				return;
			foreach (var fields in File.ReadAllLines(file).Select(line => line.Split('\t')))
			{
				var tab = Tabs.FirstOrDefault(t => t.Name == fields[0]) ?? AddTab(fields[0]);
				if (fields.Length == 3)
					tab.Items.Add(new Item(tab, fields[1], fields[2]));
			}
		}

		internal Tab AddTab(string name)
		{
			var tab = new Tab(this, name);
			Tabs.Add(tab);
			return tab;
		}

		internal void Save()
		{
			File.WriteAllLines(file, Tabs.SelectMany(t => t.Items.Count == 0 ? new[] { t.Name }
				: t.Items.Select(i => t.Name + "\t" + i.Name + "\t" + i.Data)));
		}

		public ToolBoxTab ActiveTab { get; internal set; }
		public ToolBoxTabs ToolBoxTabs => new TabList(this);
		public DTE DTE => throw new NotSupportedException();
		public Window Parent => throw new NotSupportedException();

		// A 1-based index or a name; a missing one throws, as the IDE's collections do.
		internal static T Find<T>(IList<T> list, object index, Func<T, string> name)
		{
			var found = index is int i ? (i >= 1 && i <= list.Count ? list[i - 1] : default)
				: list.FirstOrDefault(x => string.Equals(name(x), index as string, StringComparison.OrdinalIgnoreCase));
			if (found == null)
				throw new ArgumentException("No such item: " + index);
			return found;
		}
	}

	public class TabList : ToolBoxTabs
	{
		readonly ToolBoxState box;
		public TabList(ToolBoxState box) { this.box = box; }
		public ToolBoxTab Item(object index) => ToolBoxState.Find(box.Tabs, index, t => t.Name);
		public int Count => box.Tabs.Count;
		public ToolBoxTab Add(string Name)
		{
			var tab = box.AddTab(Name);
			box.Save();
			return tab;
		}
		public IEnumerator GetEnumerator() => box.Tabs.GetEnumerator();
		public DTE DTE => throw new NotSupportedException();
		public ToolBox Parent => box;
	}

	public class Tab : ToolBoxTab
	{
		internal readonly ToolBoxState Box;
		internal readonly List<Item> Items = new List<Item>();
		internal Item Selected;
		public Tab(ToolBoxState box, string name) { Box = box; Name = name; }
		public string Name { get; set; }
		public void Activate() { Box.ActiveTab = this; }
		public ToolBoxItems ToolBoxItems => new ItemList(this);
		public ToolBoxTabs Collection => Box.ToolBoxTabs;
		public void Delete() => throw new NotSupportedException();
		public bool ListView { get; set; }
		public DTE DTE => throw new NotSupportedException();
	}

	public class ItemList : ToolBoxItems
	{
		readonly Tab tab;
		public ItemList(Tab tab) { this.tab = tab; }
		public ToolBoxItem Item(object index) => ToolBoxState.Find(tab.Items, index, i => i.Name);
		public int Count => tab.Items.Count;
		public ToolBoxItem Add(string Name, object Data, vsToolBoxItemFormat Format)
		{
			var item = new Item(tab, Name, Data.ToString());
			tab.Items.Add(item);
			tab.Box.Save();
			return item;
		}
		public ToolBoxItem SelectedItem => tab.Selected;
		public IEnumerator GetEnumerator() => tab.Items.GetEnumerator();
		public DTE DTE => throw new NotSupportedException();
		public ToolBoxTab Parent => tab;
	}

	public class Item : ToolBoxItem
	{
		readonly Tab tab;
		internal readonly string Data;
		public Item(Tab tab, string name, string data) { this.tab = tab; Name = name; Data = data; }
		public string Name { get; set; }
		public void Select() { tab.Selected = this; }
		public void Delete()
		{
			tab.Items.Remove(this);
			tab.Box.Save();
		}
		public ToolBoxItems Collection => new ItemList(tab);
		public DTE DTE => throw new NotSupportedException();
		public ToolBoxTab Parent => tab;
	}
}
