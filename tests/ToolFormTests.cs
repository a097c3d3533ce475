/*
 * Tests the tool loader against Probe, whose DoForm records the folder and callback reply in the
 * data bank and reports the mode in its result; also covers load errors, assembly resolving and
 * Packet markup.
 */
using System;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Probe
{
// The tool the tests load: this assembly, Probe.DLL, holds class Probe.Probe.
public class Probe : ToolForm {
	/// <summary>
	/// Set by every constructor call, so a test can reach the instance the loader created.
	/// </summary>
	public static Probe Made;

	public Probe() {
		Made = this;
		VNum = "1.2";
		Comment = "Probe";
		Info["Comment"] = "A < B & C";
		Info["Kind"] = "test";
		}
	public override DialogResult DoForm(Form the_parent, ToolFormMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup) {
		data_bank["RPath"] = RPath;
		if (DoAction != null) data_bank["Action"] = (string) DoAction( "ping" );
		// Only StoreLocal gives Yes, so a test can read the mode the loader chose from the result.
		return( the_mode == ToolFormMode.StoreLocal ? DialogResult.Yes : DialogResult.No );
		}
	}
}

namespace Library
{
public class ToolFormTests {
	/// <summary>
	/// Ends in a slash because AssemblyResolve appends the file name to its folder without a
	/// separator.
	/// </summary>
	static string dir = AppDomain.CurrentDomain.BaseDirectory + "/";

	static string Error(Action a_call) { return( Assert.ThrowsAny<Exception>( a_call ).Message ); }

	[Fact]
	public void GetInfoXMLGivesVersionCommentAndInfo() {
		// The Info entry named Comment replaces the Comment property, and the markup escapes < and
		// &. The test also expects that form to be disposed afterwards.
		Assert.Equal( "<Packet><Item Name=\"VNum\">1.2</Item><Item Name=\"Comment\">A &lt; B &amp; C</Item><Item Name=\"Kind\">test</Item></Packet>", ToolFormLoad.GetInfoXML( dir, "Probe" ) );
		Assert.True( Probe.Probe.Made.IsDisposed );
		}
	[Fact]
	public void InvokeShowsToolWithModeAndDataBank() {
		Assert.Equal( DialogResult.Yes, ToolFormLoad.Invoke( dir, "Probe", null, true ) );
		// Passing true gives StoreLocal and false gives some other mode, as Probe's Yes and No
		// show.
		Assert.Equal( DialogResult.No, ToolFormLoad.Invoke( dir, "Probe", null, false ) );
		Assert.Equal( DialogResult.Abort, new ToolForm().DoForm( null, ToolFormMode.StoreNone, null, null, null ) );
		}
	[Fact]
	public void InvokeHandsOnDirCallbackAndDataBank() {
		Packet data_bank = new Packet();
		ToolFormLoad.Invoke( dir, "Probe", null, ToolFormMode.StoreLocal, data_bank, new InitFile(), new ProxySetup(), c => "did " + c );
		Assert.Equal( dir, data_bank["RPath"] );
		Assert.Equal( "did ping", data_bank["Action"] );
		data_bank = new Packet();
		ToolFormLoad.Invoke( dir, "Probe", null, ToolFormMode.StoreLocal, data_bank, null, null );
		Assert.False( data_bank.ContainsKey( "Action" ) );
		}
	[Fact]
	public void FailuresComeBackAsOneException() {
		Assert.StartsWith( "ToolFormLoad.GetInfo - Cannot load file", Error( () => ToolFormLoad.GetInfo( dir, "Nothing" ) ) );
		Assert.StartsWith( "ToolFormLoad.GetInfo - Cannot find class", Error( () => ToolFormLoad.GetInfo( dir, "Library" ) ) );
		// A null data bank makes Probe's DoForm throw, and the wrapped message names the class and
		// its version.
		Assert.StartsWith( "ToolFormLoad.Invoke - Error in class \"Probe\" (Probe Version 1.2) {", Error( () => ToolFormLoad.Invoke( dir, "Probe", null, ToolFormMode.StoreNone, null, null, null ) ) );
		}
	[Fact]
	public void AssemblyResolveAnswersDllsInTheFolder() {
		AssemblyResolve asr = new AssemblyResolve( dir );
		// Only the simple name is used, so the version part is ignored and Library.DLL is loaded.
		Assert.Equal( "Library", asr.EventHandler( null, new ResolveEventArgs( "Library, Version=1.0.0.0" ) ).GetName().Name );
		Assert.Null( asr.EventHandler( null, new ResolveEventArgs( "Nothing" ) ) );
		}
	[Fact]
	public void PacketMarkupOutIndents() {
		Packet pkt = new Packet();
		// An empty packet writes one self-closing element.
		Assert.Equal( "<Packet />", pkt.MarkupOut( true ) );
		pkt["A"] = "1";
		pkt["B"] = "2";
		Assert.Equal( new string[] { "<Packet>", "  <Item Name=\"A\">1</Item>", "  <Item Name=\"B\">2</Item>", "</Packet>" }, pkt.MarkupOut( true ).Split( new string[] { Environment.NewLine }, StringSplitOptions.None ) );
		}
	}
}
