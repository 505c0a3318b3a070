// Stand-in for the Windows shell's COM library (Shell32), which cannot be had here. It holds only
// the members Lan.cs calls, and serves the shell's Network folder as Lan.cs walks it:
// Network > "Entire Network" > provider > workgroups > computers.
// The computers are read from the plain text file that the environment variable
// NETWORK_NEIGHBORHOOD names, one a line: the workgroup, a tab, then the name as the shell shows
// it ("HOST" or "Description (HOST)"). With the variable unset the network is empty.
using System;
using System.Collections;
using System.IO;

namespace Shell32
{
	public enum ShellSpecialFolderConstants
	{
		ssfNETWORK = 0x12
	}

	public interface Shell
	{
		Folder NameSpace(object vDir);
	}

	public class ShellClass : Shell
	{
		/// <summary>
		/// Takes ssfNETWORK, a FolderItem or the value of a FolderItem's GetFolder.
		/// </summary>
		public Folder NameSpace(object vDir)
		{
			if(vDir is Folder) return (Folder)vDir;
			if(vDir is FolderItem) return ((FolderItem)vDir).GetFolder as Folder;
			if(vDir is int && (int)vDir == (int)ShellSpecialFolderConstants.ssfNETWORK) return new Folder(ReadNetwork());
			return null;
		}

		private static FolderItem ReadNetwork()
		{
			FolderItem provider = new FolderItem("Microsoft Windows Network");
			string file = Environment.GetEnvironmentVariable("NETWORK_NEIGHBORHOOD");
			if(file != null && file != "")
			{
				foreach(string line in File.ReadAllLines(file))
				{
					string[] fields = line.Split('\t');
					if(fields.Length < 2) continue;
					FolderItem workgroup = provider.Child(fields[0]);
					if(workgroup == null)
					{
						workgroup = new FolderItem(fields[0]);
						provider.Children.Add(workgroup);
					}
					workgroup.Children.Add(new FolderItem(fields[1]));
				}
			}
			FolderItem entireNetwork = new FolderItem("Entire Network");
			entireNetwork.Children.Add(provider);
			FolderItem network = new FolderItem("Network");
			network.Children.Add(entireNetwork);
			return network;
		}
	}

	public class Folder
	{
		FolderItem item;

		public Folder(FolderItem Item)
		{
			item = Item;
		}

		public FolderItems Items()
		{
			return new FolderItems(item.Children);
		}
	}

	public class FolderItems
	{
		ArrayList items;

		public FolderItems(ArrayList Items)
		{
			items = Items;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public FolderItem Item(int index)
		{
			return (FolderItem)items[index];
		}
	}

	public class FolderItem
	{
		string name;
		ArrayList children = new ArrayList();

		public FolderItem(string Name)
		{
			name = Name;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Every place of the Network folder, a computer included, is a folder.
		/// </summary>
		public bool IsFolder
		{
			get { return true; }
		}

		public object GetFolder
		{
			get { return new Folder(this); }
		}

		internal ArrayList Children
		{
			get { return children; }
		}

		internal FolderItem Child(string Name)
		{
			foreach(FolderItem child in children)
			{
				if(child.Name == Name) return child;
			}
			return null;
		}
	}
}
