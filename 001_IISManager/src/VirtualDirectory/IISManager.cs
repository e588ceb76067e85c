/*
 * Manages IIS virtual directories through System.DirectoryServices, adding and deleting them under
 * the Root entry of site 1 on a named server. Connect must run first, because both operations read
 * the server entry it stores. Each operation looks up Root and works on a child entry. It commits
 * the child, then Root, then the server, and disposes the entries it opened.
 */
using System;
using System.DirectoryServices;

namespace VirtualDirectory
{
	public class IISManager
	{
		private string _serverName;
		private DirectoryEntry _iisServer;
		public static string VirDirSchemaName = "IIsWebVirtualDir";

		public IISManager(string serverName)
		{
			_serverName = serverName;
		}

		public IISManager()
		{
			_serverName = "localhost";
		}

		public void Connect()
		{
			try
			{
				// The site number is fixed at 1, so only that site's root is reached.
				_iisServer = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/1");
			}
			catch(Exception e)
			{
				throw new Exception("Could not connect to: " + _serverName, e);
			}
		}

		public void CreateVirtualDirectory(string nameDirectory, string realPath)
		{
			DirectoryEntry directoryEntry = _iisServer.Children.Find("Root", VirDirSchemaName);
			DirectoryEntry tempVDir = null;

			try
			{
				tempVDir = directoryEntry.Children.Add(nameDirectory, VirDirSchemaName);
				tempVDir.Properties["AccessRead"][0] = true;
				tempVDir.Properties["Path"][0] = realPath;
				tempVDir.Properties["AppFriendlyName"][0] = nameDirectory;
				tempVDir.Properties["ContentIndexed"][0] = false;
				// AppCreate makes the new directory an application before the changes are
				// committed.
				tempVDir.Invoke("AppCreate", true);
				tempVDir.CommitChanges();
				directoryEntry.CommitChanges();
				_iisServer.CommitChanges();
			}
			catch(Exception e)
			{
				// Any failure, not only a duplicate name, is reported with this message; the cause
				// is kept as the inner exception.
				throw new Exception(
					"Virtual Directory " + nameDirectory + " Already Exists", e);
			}
			finally
			{
				if (tempVDir != null)
					tempVDir.Dispose();
				directoryEntry.Dispose();
			}
		}

		public void RemoveVirtualDirectory(string nameDirectory)
		{
			DirectoryEntry directoryEntry = _iisServer.Children.Find("Root", VirDirSchemaName);
			DirectoryEntry tempVDir = null;

			try
			{
				tempVDir = directoryEntry.Children.Find(nameDirectory, VirDirSchemaName);
				if (tempVDir != null)
				{
					// The application is unloaded and deleted before the directory's entry is
					// removed from Root.
					tempVDir.Invoke("AppUnload", null);
					tempVDir.Invoke("AppDelete", null);
					tempVDir.CommitChanges();
					directoryEntry.Invoke("Delete", new object[] { VirDirSchemaName, nameDirectory });
					directoryEntry.CommitChanges();
					_iisServer.CommitChanges();
				}
			}
			catch(Exception e)
			{
				throw new Exception(
					"Virtual Directory " + nameDirectory + " cannot be removed", e);
			}
			finally
			{
				if (tempVDir != null)
					tempVDir.Dispose();
				directoryEntry.Dispose();
			}
		}

		public string ServerName
		{
		get{ return this._serverName ;}
		set{  this._serverName = value;}
		}
	}
}
