/*
 * Drives MainWindow through its menus and dialogs and checks the results by reading its private
 * controls with Modal.Field. Each test writes a log into a fresh temporary folder. It sets the
 * private static startup argument before creating a window, so the window loads that log as it
 * opens. Any form a call opens modally is answered by Modal.Answer steps, which must be queued
 * before that call because the call blocks until the form closes. Tree contents are compared as
 * the flattened string that Names builds.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace vsdiagview.Tests
{
	public class MainWindowTests
	{
		/// <summary>
		/// Names renders this log as "Root(One Two(Deep))": Root has children One and Two, and Two
		/// has the child Deep.
		/// </summary>
		private const string Nested = "<A _ElementDisplayName='Root' Machine='M1'><B _ElementDisplayName='One'/><C _ElementDisplayName='Two'><D _ElementDisplayName='Deep'/></C></A>";

		// Writes a log into a new temporary folder and returns its path.
		private static string WriteLog(string name, byte[] content)
		{
			// A random folder per log keeps a test's sibling files, such as XRef targets or a .txt
			// copy, apart from every other test's files.
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string log = Path.Combine(dir, name);
			File.WriteAllBytes(log, content);
			return log;
		}

		private static string WriteLog(string xml)
		{
			return WriteLog("log.xml", Encoding.ASCII.GetBytes(xml));
		}

		// Shows a main window that loads the log at startup, as Main's argument does.
		private static MainWindow Show(string log)
		{
			// The field is static and private, so it outlives a window. Every Show sets it, and ""
			// starts a window with nothing loaded.
			typeof(MainWindow).GetField("vsdiagviewFileArg", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, log);
			MainWindow window = new MainWindow();
			window.Show();
			return window;
		}

		private static string Details(MainWindow window)
		{
			return Modal.Field<TextBox>(window, "textBoxDataDetails").Text;
		}

		private static string Status(MainWindow window)
		{
			return Modal.Field<StatusBar>(window, "MainStatusBar").Text;
		}

		private static TreeView Tree(MainWindow window)
		{
			return Modal.Field<TreeView>(window, "treeViewData");
		}

		private static MenuItem Item(MainWindow window, string name)
		{
			return Modal.Field<MenuItem>(window, name);
		}

		// Whether Copy Node Name, Find and Refresh are enabled, as a load leaves them.
		private static bool LoadedItems(MainWindow window)
		{
			// Find Next is left out because it is enabled only after a Find has run, not by the
			// load itself.
			return Item(window, "menuItemCopyNodeName").Enabled && Item(window, "menuItemFind").Enabled && Item(window, "menuItemRefresh").Enabled;
		}

		// The tree's node names, each followed by its children in brackets.
		private static string Names(TreeNodeCollection nodes)
		{
			string names = "";
			foreach (TreeNode node in nodes)
			{
				// Each level is trimmed before it is bracketed. For example, Two's children give
				// "Deep " and then "Deep", so the whole log yields "Root(One Two(Deep))". An empty
				// collection gives "".
				names += node.Text + (node.Nodes.Count > 0 ? "(" + Names(node.Nodes) + ")" : "") + " ";
			}
			return names.Trim();
		}

		// Runs Main as the program starts. Main runs once a process, so the argument an earlier
		// call left is reset.
		private static void RunMain(string[] args)
		{
			typeof(MainWindow).GetField("vsdiagviewFileArg", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
			// args is wrapped in an object array so that Invoke passes it as Main's single
			// parameter rather than spreading the strings as separate arguments.
			typeof(MainWindow).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
		}

		// Types a path into the file dialog's editable name box and presses Open.
		private static void Choose(Form dialog, string path)
		{
			foreach (Control control in dialog.Controls)
			{
				// Only an exact ComboBox with the editable DropDown style is filled, so a
				// read-only DropDownList box on the dialog is left untouched.
				if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
				{
					control.Text = path;
				}
			}
			Modal.Press(dialog, "Open");
		}

		[Fact]
		public void MainLoadsTheLogNamedByItsOnlyArgument()
		{
			string log = WriteLog(Nested);
			// The cases are one argument, no arguments and two arguments. Only the first should
			// load a log.
			foreach (string[] args in new string[][] { new string[] { log }, new string[0], new string[] { log, log } })
			{
				string tree = null, selected = null, status = null;
				bool loaded = false;
				// Main blocks in its message loop until the window closes, so the step reads
				// everything it needs and then closes the form, which lets RunMain return.
				Modal.Answer(("VSS Diag Viewer", form =>
				{
					MainWindow window = (MainWindow)form;
					tree = Names(Tree(window).Nodes);
					// SelectedNode is null when nothing is loaded, so selected stays null in that
					// case.
					selected = Tree(window).SelectedNode?.Text;
					status = Status(window);
					loaded = LoadedItems(window);
					form.Close();
				}));
				RunMain(args);

				if (args.Length == 1)
				{
					Assert.Equal("Root(One Two(Deep))", tree);
					Assert.Equal("Root", selected);
					Assert.Equal("File: " + log, status);
					Assert.True(loaded);
				}
				else
				{
					Assert.Equal("", tree);
					Assert.Equal("Vssdiag log file is not loaded", status);
					Assert.False(loaded);
				}
			}
		}

		[Fact]
		public void OpenLoadsAnXmlLogAndRefusesOtherNames()
		{
			string log = WriteLog(Nested);
			// The .txt copy sits in the same folder with the same valid XML, so only its extension
			// can cause the refusal.
			string text = Path.ChangeExtension(log, ".txt");
			File.WriteAllText(text, Nested);
			MainWindow window = Show("");

			Modal.Answer(("Open", dialog => Choose(dialog, log)));
			Item(window, "menuItemOpen").PerformClick();
			Assert.Equal("Root(One Two(Deep))", Names(Tree(window).Nodes));
			Assert.Equal("File: " + log, Status(window));
			Assert.True(LoadedItems(window));

			window.Close();
			window = Show("");
			// The steps run in order: first the file dialog, then the error message box. Answered
			// being 2 proves that both appeared.
			Modal refusal = Modal.Answer(("Open", dialog => Choose(dialog, text)), ("File Type Error", message => Modal.Press(message, "OK")));
			Item(window, "menuItemOpen").PerformClick();
			Assert.Equal(2, refusal.Answered);
			Assert.Equal("", Names(Tree(window).Nodes));
			Assert.False(LoadedItems(window));
			window.Close();
		}

		[Fact]
		public void CorrectionLoadsAMalformedLogOnlyWhenAccepted()
		{
			string log = WriteLog("bad.xml", Encoding.ASCII.GetBytes("<A _ElementDisplayName='Root' k='a\u0001b'/>"));

			Modal yes = Modal.Answer(("File Format Error", message => Modal.Press(message, "Yes")));
			MainWindow window = Show(log);
			Assert.Equal(1, yes.Answered);
			Assert.Equal("Root", Names(Tree(window).Nodes));
			Assert.Equal("k: a\u007fb\r\n", Details(window));
			Assert.True(LoadedItems(window));
			window.Close();

			// Declining the correction leaves the window as if no log had been given.
			Modal no = Modal.Answer(("File Format Error", message => Modal.Press(message, "No")));
			window = Show(log);
			Assert.Equal(1, no.Answered);
			Assert.Equal("", Names(Tree(window).Nodes));
			Assert.False(LoadedItems(window));
			window.Close();

			// An unclosed tag is still wrong after filtering, and the second message says so.
			Modal twice = Modal.Answer(("File Format Error", message => Modal.Press(message, "Yes")), ("File Format Error", message => Modal.Press(message, "OK")));
			window = Show(WriteLog("<A _ElementDisplayName='Root'>"));
			// One prompt accepts the correction and a second reports that the corrected text still
			// fails.
			Assert.Equal(2, twice.Answered);
			Assert.Equal("", Names(Tree(window).Nodes));
			Assert.Equal("Vssdiag log file is not loaded", Status(window));
			Assert.False(LoadedItems(window));
			window.Close();
		}

		[Fact]
		public void SelectingANodeShowsItsAttributesOrItsXRefFile()
		{
			// Root has an explicit icon 0 and Empty has none, which the asserts below show becomes
			// 1. Linked has an XRef whose file exists, and Lost has an XRef whose file is absent.
			string log = WriteLog("<A _ElementDisplayName='Root' _ElementIcon='0' Machine='M1' Port='80'><B _ElementDisplayName='Empty' Size='1'/><C _ElementDisplayName='Linked' XRef='linked.txt' Other='x'/><D _ElementDisplayName='Lost' XRef='missing.txt'/></A>");
			string dir = Path.GetDirectoryName(log);
			File.WriteAllText(Path.Combine(dir, "linked.txt"), "linked text");
			// Named relative to the working folder, the log still finds its XRef files beside it.
			Directory.SetCurrentDirectory(dir);
			MainWindow window = Show("log.xml");
			TreeNode root = Tree(window).Nodes[0];

			Assert.Equal("Root(Empty Linked Lost)", Names(Tree(window).Nodes));
			// The root is selected on load. Its details omit both underscore attributes.
			Assert.Equal("Machine: M1\r\nPort: 80\r\n", Details(window));
			Assert.Equal(0, root.ImageIndex);
			Assert.Equal(1, root.Nodes[0].ImageIndex);
			Tree(window).SelectedNode = root.Nodes[0];
			Assert.Equal("Size: 1\r\n", Details(window));
			Tree(window).SelectedNode = root.Nodes[1];
			// A node with an XRef shows the linked file's text instead of its own attributes, so
			// Other does not appear.
			Assert.Equal("linked text", Details(window));
			Tree(window).SelectedNode = root.Nodes[2];
			// The missing file is reported with the log's folder and the XRef name joined by a
			// backslash.
			Assert.Equal("ERROR: missing file '" + dir + "\\missing.txt'", Details(window));
			window.Close();
		}

		[Fact]
		public void CopyNodeNamePutsTheSelectedNodesFullPathOnTheClipboard()
		{
			MainWindow window = Show(WriteLog(Nested));
			// This index path selects Root, then Two, then Deep.
			Tree(window).SelectedNode = Tree(window).Nodes[0].Nodes[1].Nodes[0];
			Item(window, "menuItemCopyNodeName").PerformClick();
			Assert.Equal("Root\\Two\\Deep", Clipboard.GetText());
			window.Close();
		}

		[Fact]
		public void StatusBarItemHidesAndShowsTheStatusBar()
		{
			// The status bar starts visible and checked, so the first click hides it and the
			// second restores it.
			MainWindow window = Show("");
			MenuItem item = Item(window, "menuItemStatusBar");
			StatusBar bar = Modal.Field<StatusBar>(window, "MainStatusBar");
			item.PerformClick();
			Assert.False(bar.Visible || item.Checked);
			item.PerformClick();
			Assert.True(bar.Visible && item.Checked);
			window.Close();
		}

		[Fact]
		public void RefreshReloadsTheLogTheWayItWasLoaded()
		{
			string log = WriteLog(Nested);
			MainWindow window = Show(log);
			// The file changes after loading, so only a reload can make the tree show New.
			File.WriteAllText(log, "<A _ElementDisplayName='New'/>");
			Item(window, "menuItemRefresh").PerformClick();
			Assert.Equal("New", Names(Tree(window).Nodes));

			// A reload that fails leaves an empty tree, so only Refresh stays enabled until one
			// succeeds.
			Modal.Answer(("Find", dialog => { ((FindDialog)dialog).textBoxFindWhat.Text = "New"; Modal.Press(dialog, "Find Next"); }));
			// Running a Find first enables Find Next, so the assert below shows that the failed
			// reload turns it off again.
			Item(window, "menuItemFind").PerformClick();
			File.WriteAllText(log, "<A _ElementDisplayName='Broken'>");
			Modal.Answer(("File Format Error", message => Modal.Press(message, "No")));
			Item(window, "menuItemRefresh").PerformClick();
			// Refresh is left out of this check because it stays enabled, and the next reload
			// relies on it.
			Assert.False(Item(window, "menuItemCopyNodeName").Enabled || Item(window, "menuItemFind").Enabled || Item(window, "menuItemFindNext").Enabled);
			File.WriteAllText(log, "<A _ElementDisplayName='Fixed'/>");
			Item(window, "menuItemRefresh").PerformClick();
			Assert.True(LoadedItems(window));
			window.Close();

			string bad = WriteLog("bad.xml", Encoding.ASCII.GetBytes("<A _ElementDisplayName='Root' k='\u0001'/>"));
			Modal.Answer(("File Format Error", message => Modal.Press(message, "Yes")));
			window = Show(bad);
			// The new content is still malformed, so a plain reload would raise the prompt again.
			File.WriteAllBytes(bad, Encoding.ASCII.GetBytes("<A _ElementDisplayName='Again' k='\u0001'/>"));
			// Reloaded through the correction, the log asks nothing again.
			Modal asked = Modal.Answer(("File Format Error", message => Modal.Press(message, "No")));
			Item(window, "menuItemRefresh").PerformClick();
			Assert.Equal(0, asked.Answered);
			Assert.Equal("Again", Names(Tree(window).Nodes));
			window.Close();
		}

		[Fact]
		public void ExitEndsTheApplicationRun()
		{
			CloseReason reason = CloseReason.None;
			Modal.Answer(("VSS Diag Viewer", form =>
			{
				// The close reason is recorded because the form itself is not closed by the test.
				form.FormClosing += (sender, e) => reason = e.CloseReason;
				Item((MainWindow)form, "menuItemExit").PerformClick();
			}));
			RunMain(new string[0]);
			// ApplicationExitCall shows that Exit ends the run through Application.Exit rather
			// than by closing the window.
			Assert.Equal(CloseReason.ApplicationExitCall, reason);
		}

		[Fact]
		public void FindSelectsTheNextMatchAndFindNextMovesOnWithoutWrapping()
		{
			// In tree order the nodes are Root, Alpha, Beta, Gamma, alphabet and Delta. Root
			// starts selected.
			MainWindow window = Show(WriteLog("<R _ElementDisplayName='Root'><A _ElementDisplayName='Alpha'><B _ElementDisplayName='Beta'/></A><G _ElementDisplayName='Gamma'><A _ElementDisplayName='alphabet'/></G><D _ElementDisplayName='Delta'/></R>"));
			TreeView tree = Tree(window);
			MenuItem findNext = Item(window, "menuItemFindNext");

			// Cancel, or an empty string, changes nothing.
			Modal cancelled = Modal.Answer(("Find", dialog => { ((FindDialog)dialog).textBoxFindWhat.Text = "Delta"; Modal.Press(dialog, "Cancel"); }));
			Item(window, "menuItemFind").PerformClick();
			Modal.Answer(("Find", dialog => { ((FindDialog)dialog).textBoxFindWhat.Text = ""; Modal.Press(dialog, "Find Next"); }));
			Item(window, "menuItemFind").PerformClick();
			Assert.Equal(1, cancelled.Answered);
			// Neither the cancelled search nor the empty one moved the selection or enabled Find
			// Next.
			Assert.Equal("Root", tree.SelectedNode.Text);
			Assert.False(findNext.Enabled);

			Modal found = Modal.Answer(("Find", dialog => { ((FindDialog)dialog).textBoxFindWhat.Text = "ALPHA"; Modal.Press(dialog, "Find Next"); }));
			Item(window, "menuItemFind").PerformClick();
			Assert.Equal(1, found.Answered);
			// "ALPHA" matches "Alpha", so the match ignores case. The search starts after Root.
			Assert.Equal("Alpha", tree.SelectedNode.Text);
			findNext.PerformClick();
			// From Alpha, the search passes Beta and Gamma and stops at "alphabet", so a substring
			// also matches.
			Assert.Equal("alphabet", tree.SelectedNode.Text);
			findNext.PerformClick();
			// No node after alphabet contains the string, and the selection stays put rather than
			// wrapping back to Alpha.
			Assert.Equal("alphabet", tree.SelectedNode.Text);

			// A cancelled Find keeps the string that Find Next searches for.
			Modal.Answer(("Find", dialog => { ((FindDialog)dialog).textBoxFindWhat.Text = "Delta"; Modal.Press(dialog, "Cancel"); }));
			Item(window, "menuItemFind").PerformClick();
			tree.SelectedNode = tree.Nodes[0];
			findNext.PerformClick();
			// Searching from Root for "ALPHA" lands on Alpha. A search for "Delta" would have gone
			// past it.
			Assert.Equal("Alpha", tree.SelectedNode.Text);

			// A log that fails to open leaves no node to search from.
			Modal.Answer(("Open", dialog => Choose(dialog, WriteLog("<A _ElementDisplayName='Broken'>"))), ("File Format Error", message => Modal.Press(message, "No")));
			Item(window, "menuItemOpen").PerformClick();
			Assert.False(findNext.Enabled);
			window.Close();
		}

		[Fact]
		public void AboutShowsTheNameAndVersionAndOkClosesIt()
		{
			MainWindow window = Show("");
			string text = "";
			DialogResult result = DialogResult.None;
			Modal.Answer(("About VSS Diag Viewer", dialog =>
			{
				foreach (Control control in dialog.Controls)
				{
					// The texts gathered are the name label, the version label and the OK button.
					text += control.Text + "\n";
				}
				Modal.Press(dialog, "OK");
				// The OK button carries DialogResult.OK, which the dialog takes on when the button
				// is pressed.
				result = dialog.DialogResult;
			}));
			Item(window, "menuItemAbout").PerformClick();
			// The name and version are the program's assembly's, not the test's.
			Assert.Contains("vsdiagview\n", text);
			// The expected version comes from the program assembly's informational version
			// attribute.
			Assert.Contains("Version " + typeof(MainWindow).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion + "\n", text);
			Assert.Equal(DialogResult.OK, result);
			window.Close();
		}
	}
}
