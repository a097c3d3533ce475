/*
 * Loads a tool DLL from a directory and, through reflection, either reads a tool's descriptive
 * fields or runs its form. Both paths build the file name and the class name from the same name,
 * and accept the class only if its direct base type is Library.ToolForm. An AssemblyResolve
 * handler for the directory is hooked in for the whole load and unhooked before returning. Each
 * failure is caught, kept as one message, and rethrown as a single exception after the handler is
 * removed.
 */
using System;
using System.Windows.Forms;

using System.Reflection;

namespace Library
{
public class ToolFormLoad {
	/// <summary>
	/// Returns GetInfo's packet as the text made by MarkupOut(false).
	/// </summary>
	public static string GetInfoXML(string a_dir, string a_name) {
		return( GetInfo( a_dir, a_name ).MarkupOut(false) );
		}
	public static Packet GetInfo(string a_dir, string a_name) {
		Packet ret_info = new Packet();
		string err = string.Empty;
		// The directory is joined with no separator, so it must end with one: a_dir "plugins\" and
		// a_name "Grid" give "plugins\Grid.DLL" and class "Grid.Grid".
		string dll_name = a_dir+a_name+".DLL";
		string class_full_name = a_name + "." + a_name;

		AssemblyResolve asr = new AssemblyResolve(a_dir);
		// Hooked so that assemblies the tool depends on can be resolved from the same directory
		// while it loads.
		AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(asr.EventHandler);

		try {
			Assembly dll = AssemblyUtility.Get(dll_name);
			Type c = dll.GetType(class_full_name);
			if (c == null) err = "Cannot find class \"" + a_name + "\" in file \"" + dll_name + "\"";
			else {
				// Only the direct base type is checked, so a class derived from another ToolForm
				// subclass is rejected.
				if (c.BaseType.FullName == "Library.ToolForm") {
					FieldInfo fi_num = c.GetField("VNum");
					FieldInfo fi_cmt = c.GetField("Comment");
					FieldInfo fi_info = c.GetField("Info");
					try {
						// A throwaway instance is needed because VNum, Comment and Info are
						// instance fields set by the tool's constructor.
						object obj = Activator.CreateInstance( c );
						string num = (string) fi_num.GetValue(obj);
						string cmt = (string) fi_cmt.GetValue(obj);
						Packet info = (Packet) fi_info.GetValue(obj);

						ret_info["VNum"] = num;
						ret_info["Comment"] = cmt;
						// The tool's Info entries are merged into the result after VNum and
						// Comment.
						ret_info.Import( info );
						((ToolForm) obj).Close();
						}
					catch (Exception e) { err = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}"; }
					}
				else err = "Class \"" + a_name + "\" was not derived from Library.ToolForm";
				}
			}
		catch (Exception e) { err = "Cannot load file \"" + dll_name + "\" {" + e.GetBaseException().Message + "}"; }

		// Removes the handler added above, because a delegate equal by target and method matches
		// the earlier one.
		AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(asr.EventHandler);
		if (err.Length > 0) throw new Exception( "ToolFormLoad.GetInfo - " + err );
		return( ret_info );
		}

	/// <summary>
	/// store_local chooses StoreLocal, otherwise StoreNone; the tool gets a new empty data bank and
	/// no init file or proxy.
	/// </summary>
	public static DialogResult Invoke(string a_dir, string a_name, Form the_parent, bool store_local) {
		ToolFormMode a_mode = ToolFormMode.StoreNone;
		if (store_local) a_mode = ToolFormMode.StoreLocal;
		Packet data_bank = new Packet();
		return( Invoke( a_dir, a_name, the_parent, a_mode, data_bank, null, null ) );
		}
	public static DialogResult Invoke(string a_dir, string a_name, Form the_parent, ToolFormMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup)
		{ return( Invoke( a_dir, a_name, the_parent, the_mode, data_bank, init_parent, proxy_setup, null ) ); }

	public static DialogResult Invoke(string a_dir, string a_name, Form the_parent, ToolFormMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup, CallbackToolFormAction f_action) {
		DialogResult ret_val = DialogResult.Abort;
		string err = string.Empty;
		string dll_name = a_dir+a_name+".DLL";
		string class_full_name = a_name + "." + a_name;

		AssemblyResolve asr = new AssemblyResolve(a_dir);
		AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(asr.EventHandler);

		try {
			Assembly dll = AssemblyUtility.Get(dll_name);
			Type c = dll.GetType(class_full_name);
			if (c == null) err = "Cannot find class \"" + a_name + "\" in file \"" + dll_name + "\"";
			else {
				if (c.BaseType.FullName == "Library.ToolForm") {
					FieldInfo fi_num = c.GetField("VNum");
					FieldInfo fi_cmt = c.GetField("Comment");
					FieldInfo fi_dir = c.GetField("RPath");
					FieldInfo fi_act = c.GetField("DoAction");
					MethodInfo mi = c.GetMethod("DoForm");
					try {
						object obj = Activator.CreateInstance( c );
						// RPath is set before DoForm runs, so the tool can find files beside its
						// DLL.
						fi_dir.SetValue( obj, a_dir );
						// With no callback, DoAction keeps the null set by the ToolForm
						// constructor.
						if (f_action != null) fi_act.SetValue( obj, f_action );
						try {
							// The order must match the DoForm parameters.
							// The base DoForm returns Abort, so a tool that does not override it
							// yields Abort.
							ret_val = (DialogResult) mi.Invoke( obj, new Object[] { the_parent, the_mode, data_bank, init_parent, proxy_setup } );
							}
						catch (Exception e) { err = "Error in class \"" + a_name + "\" (" + fi_cmt.GetValue(obj) + " Version " + fi_num.GetValue(obj) + ") {" + e.GetBaseException().Message + "}"; }
						finally { ((ToolForm) obj).Close(); }
						}
					catch (Exception e) { err = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}"; }
					}
				else err = "Class \"" + a_name + "\" was not derived from Library.ToolForm";
				}
			}
		catch (Exception e) { err = "Cannot load file \"" + dll_name + "\" {" + e.GetBaseException().Message + "}"; }

		AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(asr.EventHandler);
		if (err.Length > 0) throw new Exception( "ToolFormLoad.Invoke - " + err );
		return( ret_val );
		}
	}
public enum ToolFormMode { StoreNone, StoreLocal, StoreRemote }
public delegate Object CallbackToolFormAction(string Command);
public class ToolForm : Form {
	/// <summary>
	/// The loader reads and writes these fields by name through reflection, so renaming any of them
	/// breaks it.
	/// </summary>
	public string VNum;
	public string Comment;
	public Packet Info;
	public string RPath;
	public CallbackToolFormAction DoAction;

	public ToolForm() {
		VNum = string.Empty;
		Comment = string.Empty;
		Info = new Packet();
		RPath = string.Empty;
		DoAction = null;
		}
	/// <summary>
	/// The loader passes its five arguments in this order.
	/// </summary>
	public virtual DialogResult DoForm(Form the_parent, ToolFormMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup) { return( DialogResult.Abort ); }
	}
}
