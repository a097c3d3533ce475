/*
 * Loads the Hello tool from the program's folder, printing its info markup and then its result.
 */
using System;
using Library;

public class Host {
	[STAThread]
	public static void Main() {
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		Console.WriteLine( ToolFormLoad.GetInfoXML( dir, "Hello" ) );
		Console.WriteLine( ToolFormLoad.Invoke( dir, "Hello", null, true ) );
		}
	}
