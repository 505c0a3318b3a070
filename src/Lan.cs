/*
 * Builds a list of the computers shown in the Windows Shell network folder, each with its
 * workgroup, IP address and MAC address. The constructor does all the work: it walks from "Entire
 * Network" into workgroup folders and adds one Computer per item. The MAC comes from LocalInfo for
 * this host and from arp -a output for any other host.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Chase.IP
{
	public class Lan
	{
		ArrayList computerList = new ArrayList();
		
		/// <summary>
		/// Runs arp -a without a window and reads all of its output. It returns the second token of
		/// the first row whose first token equals the address, skipping header rows, or an empty
		/// string if no row matches.
		/// </summary>
		private string getMac(IPAddress IP)
		{
			Process p = new Process();
			ProcessStartInfo pi = new ProcessStartInfo();
			pi.UseShellExecute = false;
			pi.FileName = "arp";
			pi.Arguments = "-a";
			pi.RedirectStandardOutput = true;
			p.StartInfo = pi;
			p.StartInfo.CreateNoWindow = true;
			p.Start();

			StreamReader output = p.StandardOutput;
			StringBuilder sb = new StringBuilder();

			while(output.Peek()>-1)
			{
				sb.Append(output.ReadToEnd());
			}
			string text = sb.ToString();
			p.WaitForExit();
			p.Close();

			string[] lines = text.Split('\r', '\n');

			foreach(string line in lines)
			{
				// Together, the IndexOf > 0 test and the first-token test require whitespace
				// before the address.
				if(!line.Trim().StartsWith("Interface") && !line.Trim().StartsWith("Internet") && line.IndexOf(IP.ToString())>0 && line.Trim().Split(' ')[0] == IP.ToString())
				{
					string mac = line.Replace(IP.ToString(),"");
					mac = mac.Trim().Split(' ')[0];
					return mac;
				}
			}
			return "";
		}
		public Lan()
		{
			RemoveAll();

			Shell32.Shell shell = new Shell32.ShellClass();
			Shell32.Folder f = shell.NameSpace(((int) Shell32.ShellSpecialFolderConstants.ssfNETWORK));
			for(int i =0; i < f.Items().Count;i ++)
			{
				if(f.Items().Item(i).Name == "Entire Network" && f.Items().Item(i).IsFolder)
				{
					Shell32.Folder entireNetwork = shell.NameSpace(f.Items().Item(i));
					Shell32.FolderItems domains = entireNetwork.Items();
					Shell32.FolderItem fi;
					// After this loop, entireNetwork holds only the last item's folder, so only
					// that item's children are scanned below.
					for(int j = 0; j < domains.Count;j++)
					{
						fi = domains.Item(j);
						entireNetwork = shell.NameSpace(fi.GetFolder);
					}
					domains = entireNetwork.Items();
					for(int j = 0; j < domains.Count;j++)
					{
						fi = domains.Item(j);
						Shell32.Folder workGroupFolder = shell.NameSpace(fi.GetFolder);

						string WorkGroup	= fi.Name;

						Shell32.FolderItems computers = workGroupFolder.Items();
						for(int k=0; k < computers.Count;k++)
						{
							
							fi = computers.Item(k);

							Computer computer = new Computer();

							
							// The name "Office (PC1)" gives Alias "Office" and Name "PC1".
							if(fi.Name.IndexOf(" ")>-1)
							{
							computer.Alias		= fi.Name.Split(' ')[0];
							computer.Name		= fi.Name.Split(' ')[1].Replace("(","").Replace(")","");
							} 
							else 
							{
								computer.Alias		= fi.Name;
								computer.Name		= fi.Name;
							}

							try
							{
								// Any lookup failure stores IPAddress.Any, so the computer is
								// still listed.
								computer.IPAddress	= Dns.GetHostByName(computer.Name).AddressList[0];
							}
							catch
							{
								computer.IPAddress	= IPAddress.Any;
							}

							computer.WorkGroup	= WorkGroup; 

							if(computer.Name==null)
							{
								computer.Name = "none";
							}

							if(computer.Name.ToLower()==Dns.GetHostName().ToLower())
							{
								LocalInfo localInfo = new LocalInfo();
								computer.MAC = localInfo.MAC;
							}
							else
							{
								computer.MAC = getMac( computer.IPAddress);
							}

							Add(computer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each call returns a new array, so callers cannot change the internal list through it.
		/// </summary>
		public Computer[] Computers
		{
			get
			{
				Computer[] coms = new Computer[computerList.Count];
				for(int i = 0; i < computerList.Count; i ++)
				{
					coms[i] = (Computer)computerList[i];
				}
				return coms;
			}
		}

		private void Add(Computer Computer)
		{
			computerList.Add(Computer);
		}
		
		private void RemoveAll()
		{
			computerList.Clear();
		}

		/// <summary>
		/// Holds the values that the Lan constructor fills in.
		/// </summary>
		public class Computer
		{
			string name;
			string alias;
			IPAddress ipaddress;
			string workgroup;
			string mac;
			
			public string MAC 
			{
				get
				{
					return mac;
				}
				set
				{
					mac = value;
				}
			}
			public IPAddress IPAddress 
			{
				get
				{
					return ipaddress;
				}
				set
				{
					ipaddress = value;
				}
			}
			public string WorkGroup
			{
				get
				{
					return workgroup;
				}
				set
				{
					workgroup = value;
				}
			}
			public string Alias 
			{
				get
				{
					return alias;
				}
				set
				{
					alias = value;
				}
			}
			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}
		}
	}

}
