/*
 * Exercises the IISManager program against a throwaway XML metabase. Each test instance points the
 * IIS_METABASE environment variable at a fresh temp file name. Dispose clears the variable,
 * deletes the file and resets the process exit code, so no test leaks into the next. Main runs the
 * program's entry point in-process, and Root reloads the file after each run and returns the Root
 * virtual directory of site 1 under W3SVC. The tests check the attributes a created application
 * gets, that removal empties Root, and that bad input leaves the file as it was.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

namespace VirtualDirectory.Tests
{
	public class IISManagerTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance, and xUnit builds one instance per test, so every test gets its
		/// own file.
		/// </summary>
		private string _metabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

		public IISManagerTests()
		{
			Environment.SetEnvironmentVariable("IIS_METABASE", _metabase);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("IIS_METABASE", null);
			// File.Delete does nothing when the file was never written, as after a run that only
			// failed.
			File.Delete(_metabase);
			// Main sets the exit code to 1 on failure, and resetting it keeps a failing run from
			// becoming the test process's own exit code.
			Environment.ExitCode = 0;
		}

		private static void Main(params string[] args)
		{
			// EntryPoint takes the args array as its single parameter, hence the object[] around
			// it; an exception thrown inside comes back wrapped in TargetInvocationException.
			Assembly.Load("IISManager").EntryPoint.Invoke(null, new object[] { args });
		}

		private XmlElement Root()
		{
			XmlDocument metabase = new XmlDocument();
			metabase.Load(_metabase);
			// SelectSingleNode returns null when the path matches nothing, and the cast then
			// passes the null through.
			return (XmlElement)metabase.SelectSingleNode("/IIsComputer[@Name='LM']/IIsWebService[@Name='W3SVC']/IIsWebServer[@Name='1']/IIsWebVirtualDir[@Name='Root']");
		}

		[Fact]
		public void MainCreatesThenRemovesAnApplicationUnderRoot()
		{
			Main("-c", "shop", "/srv/www/shop");
			XmlElement shop = (XmlElement)Root().SelectSingleNode("IIsWebVirtualDir[@Name='shop']");
			Assert.Equal("/srv/www/shop", shop.GetAttribute("Path"));
			Assert.Equal("True", shop.GetAttribute("AccessRead"));
			Assert.Equal("shop", shop.GetAttribute("AppFriendlyName"));
			Assert.Equal("False", shop.GetAttribute("ContentIndexed"));
			Assert.Equal("/LM/W3SVC/1/Root/shop", shop.GetAttribute("AppRoot"));
			Assert.Equal("0", shop.GetAttribute("AppIsolated"));

			Main("-r", "shop");
			Assert.Null(Root().SelectSingleNode("IIsWebVirtualDir"));
		}

		[Fact]
		public void TakenNamesMissingNamesAndMissingPathsChangeNothing()
		{
			Main("-c", "shop");
			// A create without a path must fail before anything is written, so the metabase file
			// never comes into being.
			Assert.False(File.Exists(_metabase));

			IISManager iisManager = new IISManager();
			iisManager.Connect();
			iisManager.CreateVirtualDirectory("shop", "/srv/www/shop");
			Exception taken = Assert.Throws<Exception>(() => iisManager.CreateVirtualDirectory("shop", "/srv/www/other"));
			Assert.Equal("Virtual Directory shop Already Exists", taken.Message);
			Exception missing = Assert.Throws<Exception>(() => iisManager.RemoveVirtualDirectory("blog"));
			Assert.Equal("Virtual Directory blog cannot be removed", missing.Message);

			XmlElement shop = (XmlElement)Root().SelectSingleNode("IIsWebVirtualDir[@Name='shop']");
			Assert.Equal("/srv/www/shop", shop.GetAttribute("Path"));

			// Main tells of the failure and exits with 1.
			TextWriter standardError = Console.Error;
			StringWriter error = new StringWriter();
			Console.SetError(error);
			try
			{
				Main("-r", "blog");
			}
			finally
			{
				Console.SetError(standardError);
			}
			// Main reports the failure on standard error instead of throwing, which is why it is
			// captured here and not caught.
			Assert.Equal("Virtual Directory blog cannot be removed", error.ToString().Trim());
			Assert.Equal(1, Environment.ExitCode);
		}
	}
}
