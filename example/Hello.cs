/*
 * A minimal tool form with a version, a comment and a greeting entry, shown modally with one OK
 * button.
 */
using System.Windows.Forms;
using Library;

namespace Hello
{
public class Hello : ToolForm {
	public Hello() {
		VNum = "1.0";
		Comment = "Says hello";
		Info["Greeting"] = "Hello, world";
		Button ok = new Button();
		ok.Text = "OK";
		// Clicking OK closes the dialog, so DoForm returns OK.
		ok.DialogResult = DialogResult.OK;
		Controls.Add( ok );
		AcceptButton = ok;
		}
	public override DialogResult DoForm(Form the_parent, ToolFormMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup) {
		return( ShowDialog( the_parent ) );
		}
	}
}
