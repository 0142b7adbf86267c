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
		private const string Nested = "<A _ElementDisplayName='Root' Machine='M1'><B _ElementDisplayName='One'/><C _ElementDisplayName='Two'><D _ElementDisplayName='Deep'/></C></A>";

		// Writes a log into a new temporary folder and returns its path.
		private static string WriteLog(string name, byte[] content)
		{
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
			return Item(window, "menuItemCopyNodeName").Enabled && Item(window, "menuItemFind").Enabled && Item(window, "menuItemRefresh").Enabled;
		}

		// The tree's node names, each followed by its children in brackets.
		private static string Names(TreeNodeCollection nodes)
		{
			string names = "";
			foreach (TreeNode node in nodes)
			{
				names += node.Text + (node.Nodes.Count > 0 ? "(" + Names(node.Nodes) + ")" : "") + " ";
			}
			return names.Trim();
		}

		// Types a path into the file dialog's editable name box and presses Open.
		private static void Choose(Form dialog, string path)
		{
			foreach (Control control in dialog.Controls)
			{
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
			MethodInfo main = typeof(MainWindow).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			foreach (string[] args in new string[][] { new string[] { log }, new string[0], new string[] { log, log } })
			{
				string tree = null, selected = null, status = null;
				bool loaded = false;
				Modal.Answer(("VSS Diag Viewer", form =>
				{
					MainWindow window = (MainWindow)form;
					tree = Names(Tree(window).Nodes);
					selected = Tree(window).SelectedNode?.Text;
					status = Status(window);
					loaded = LoadedItems(window);
					form.Close();
				}));
				// Main runs once a process, so the argument an earlier call left is reset.
				typeof(MainWindow).GetField("vsdiagviewFileArg", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
				main.Invoke(null, new object[] { args });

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
			Modal refusal = Modal.Answer(("Open", dialog => Choose(dialog, text)), ("File Type Error", message => Modal.Press(message, "OK")));
			Item(window, "menuItemOpen").PerformClick();
			Assert.Equal(2, refusal.Answered);
			Assert.Equal("", Names(Tree(window).Nodes));
			Assert.False(LoadedItems(window));
			window.Close();
		}
	}
}
