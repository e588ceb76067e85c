/*
 * Takes an operation flag, a virtual directory name and a physical path from the arguments, then
 * asks the IIS manager on localhost to create (-c) or remove (-r) that directory.
 */
using System;
using VirtualDirectory;

namespace IISManager
{
	class VirtualDirectoryCli
	{
		[STAThread]
		static void Main(string[] args)
		{
			string dir = "";
			string path = "";
			string op = "";
			if (args != null && args.Length > 0) 
				op = args[0];
			if (args != null && args.Length > 1) 
				dir = args[1];
			if (args != null && args.Length > 2) 
				path = args[2];
			try
			{
				// With no name, nothing runs and the exit code stays 0; an unrecognized flag
				// connects but changes nothing.
				if ( dir != "") 
				{
					VirtualDirectory.IISManager iisManager = new VirtualDirectory.IISManager("localhost");
					iisManager.Connect();
					if ( op == "-c" && path != "" )
					{
						iisManager.CreateVirtualDirectory(dir,path);
					} 
					else if ( op == "-r" )
					{
						iisManager.RemoveVirtualDirectory(dir);
					}
				}
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Environment.ExitCode = 1;
			}
		}
	}
}
