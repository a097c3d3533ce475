using System;
using System.IO;
using System.Reflection;

namespace Library
{
public class AssemblyUtility {
	public static Assembly Get(string a_file) { return( Assembly.LoadFrom( a_file ) ); }
	}
public class AssemblyResolve {
	private string dir;

	public AssemblyResolve(string a_dir) { dir = a_dir; }
	// Loading is the test for the file: under Mono, MONO_IOMAP=all maps NAME.DLL to NAME.dll for
	// the loader but not for File.Exists.
	public Assembly EventHandler(object sender, ResolveEventArgs args) {
		try { return( AssemblyUtility.Get( dir + new AssemblyName(args.Name).Name + ".DLL" ) ); }
		catch (FileNotFoundException) { return( null ); }
		}
	}
}
