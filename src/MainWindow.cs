/*
 * Loads an XML diagnostic log into a tree view and shows the selected element's attributes, or the
 * text of a file it references, in a read-only text box. ViewData parses the file with
 * XmlTextReader through the recursive FillTree. If parsing fails and the user agrees, ViewData2
 * masks non-printable bytes and parses again from memory. FillTree fills two hashtables keyed by
 * each node's FullPath, one for attribute text and one for referenced file paths, and the
 * AfterSelect handler reads them. Find and Find Next run a case-insensitive depth-first search
 * that starts after the selected node.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Xml;
using System.IO;

namespace vsdiagview
{
	/// <summary>
	/// Main window form, which also holds the program entry point.
	/// </summary>
	public class MainWindow : System.Windows.Forms.Form
	{
		// Main menu and child menu items.
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemEdit;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuItemFileSeparator1;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemCopyNodeName;
		private System.Windows.Forms.MenuItem menuItemEditSeparator1;
		private System.Windows.Forms.MenuItem menuItemFind;
		private System.Windows.Forms.MenuItem menuItemFindNext;
		private System.Windows.Forms.MenuItem menuItemStatusBar;
		private System.Windows.Forms.MenuItem menuItemViewSeparator1;
		private System.Windows.Forms.MenuItem menuItemRefresh;
		private System.Windows.Forms.MenuItem menuItemAbout;

		// Declare the TreeView, TextBox controls.
		private System.Windows.Forms.TreeView treeViewData;
		private System.Windows.Forms.TextBox textBoxDataDetails;

		// Declare Splitter to distribute the main area into 2 parts.
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.MainMenu MainWindowMenu;
		private System.Windows.Forms.StatusBar MainStatusBar;

		// Declare ImageList to save all image lists for treeview.
		private System.Windows.Forms.ImageList imageListVsIcon;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Path of the last file loaded; RefreshData loads it again through the same parser the
		/// last load used.
		/// </summary>
		private string xmlFileName;

		// Save all node attributes into the hash table.
		private System.Collections.Hashtable attributes = new Hashtable();

		// Save all file names in the hash table.
		private System.Collections.Hashtable xrefFileNames = new Hashtable();

		// Global variable to save the searched string.
		private string searchedString;

		// Flag whether use xml reader or converted file by ViewData2
		private bool bUseViewData2 = false;

		public MainWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a call from Dispose() passes true; components owns the image list created in
			// InitializeComponent.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainWindow));
			this.MainWindowMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemFileSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemCopyNodeName = new System.Windows.Forms.MenuItem();
			this.menuItemEditSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemFind = new System.Windows.Forms.MenuItem();
			this.menuItemFindNext = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemStatusBar = new System.Windows.Forms.MenuItem();
			this.menuItemViewSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemRefresh = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.MainStatusBar = new System.Windows.Forms.StatusBar();
			this.treeViewData = new System.Windows.Forms.TreeView();
			this.imageListVsIcon = new System.Windows.Forms.ImageList(this.components);
			this.textBoxDataDetails = new System.Windows.Forms.TextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.SuspendLayout();
			// 
			// MainWindowMenu
			// 
			this.MainWindowMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemFile,
																							this.menuItemEdit,
																							this.menuItemView,
																							this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemOpen,
																						  this.menuItemFileSeparator1,
																						  this.menuItemExit});
			this.menuItemFile.Text = "File";
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 0;
			this.menuItemOpen.Text = "Open...";
			this.menuItemOpen.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemFileSeparator1
			// 
			this.menuItemFileSeparator1.Index = 1;
			this.menuItemFileSeparator1.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 2;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.Index = 1;
			this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemCopyNodeName,
																						  this.menuItemEditSeparator1,
																						  this.menuItemFind,
																						  this.menuItemFindNext});
			this.menuItemEdit.Text = "Edit";
			// 
			// menuItemCopyNodeName
			// 
			this.menuItemCopyNodeName.Enabled = false;
			this.menuItemCopyNodeName.Index = 0;
			this.menuItemCopyNodeName.Text = "Copy Node Name";
			this.menuItemCopyNodeName.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemEditSeparator1
			// 
			this.menuItemEditSeparator1.Index = 1;
			this.menuItemEditSeparator1.Text = "-";
			// 
			// menuItemFind
			// 
			this.menuItemFind.Enabled = false;
			this.menuItemFind.Index = 2;
			this.menuItemFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menuItemFind.Text = "Find...";
			this.menuItemFind.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemFindNext
			// 
			this.menuItemFindNext.Enabled = false;
			this.menuItemFindNext.Index = 3;
			this.menuItemFindNext.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuItemFindNext.Text = "Find Next";
			this.menuItemFindNext.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemView
			// 
			this.menuItemView.Index = 2;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemStatusBar,
																						  this.menuItemViewSeparator1,
																						  this.menuItemRefresh});
			this.menuItemView.Text = "View";
			// 
			// menuItemStatusBar
			// 
			this.menuItemStatusBar.Checked = true;
			this.menuItemStatusBar.Index = 0;
			this.menuItemStatusBar.Text = "Status Bar";
			this.menuItemStatusBar.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemViewSeparator1
			// 
			this.menuItemViewSeparator1.Index = 1;
			this.menuItemViewSeparator1.Text = "-";
			// 
			// menuItemRefresh
			// 
			this.menuItemRefresh.Enabled = false;
			this.menuItemRefresh.Index = 2;
			this.menuItemRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItemRefresh.Text = "Refresh";
			this.menuItemRefresh.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 3;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemAbout});
			this.menuItemHelp.Text = "Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "About VSS Diag Viewer";
			this.menuItemAbout.Click += new System.EventHandler(this.MenuItemHandler);
			// 
			// MainStatusBar
			// 
			this.MainStatusBar.Location = new System.Drawing.Point(0, 360);
			this.MainStatusBar.Name = "MainStatusBar";
			this.MainStatusBar.Size = new System.Drawing.Size(592, 22);
			this.MainStatusBar.TabIndex = 0;
			this.MainStatusBar.Text = "Vssdiag log file is not loaded";
			// 
			// treeViewData
			// 
			this.treeViewData.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewData.ImageList = this.imageListVsIcon;
			this.treeViewData.Location = new System.Drawing.Point(0, 0);
			this.treeViewData.Name = "treeViewData";
			this.treeViewData.Size = new System.Drawing.Size(256, 360);
			this.treeViewData.TabIndex = 1;
			this.treeViewData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewData_AfterSelect);
			// 
			// imageListVsIcon
			// 
			this.imageListVsIcon.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListVsIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListVsIcon.ImageStream")));
			this.imageListVsIcon.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// textBoxDataDetails
			// 
			this.textBoxDataDetails.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxDataDetails.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxDataDetails.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxDataDetails.Location = new System.Drawing.Point(256, 0);
			this.textBoxDataDetails.MaxLength = 65535;
			this.textBoxDataDetails.Multiline = true;
			this.textBoxDataDetails.Name = "textBoxDataDetails";
			this.textBoxDataDetails.ReadOnly = true;
			this.textBoxDataDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxDataDetails.Size = new System.Drawing.Size(336, 360);
			this.textBoxDataDetails.TabIndex = 2;
			this.textBoxDataDetails.Text = "<no data>";
			this.textBoxDataDetails.WordWrap = false;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(256, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(1, 360);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// MainWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 382);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.textBoxDataDetails);
			this.Controls.Add(this.treeViewData);
			this.Controls.Add(this.MainStatusBar);
			this.Menu = this.MainWindowMenu;
			this.Name = "MainWindow";
			this.Text = "VSS Diag Viewer";
			this.Load += new System.EventHandler(this.MainWindow_LoadHandler);
			this.ResumeLayout(false);

		}

		// The main entry point for the application.
		[STAThread]
		static void Main(string[] args) 
		{
			// Exactly one argument is taken as the log path, and any other count is ignored; the
			// file is loaded in MainWindow_LoadHandler once the form loads.
			if (args.Length == 1)
			{
				vsdiagviewFileArg = args[0];
			}

			Application.Run(new MainWindow());
		}

		// Common menu item handler
		private void MenuItemHandler(object sender, System.EventArgs e)
		{
			// Each sender is compared in turn, so a click runs the one action whose item matches.
			if(sender == this.menuItemOpen)
			{
				this.Open();
			}
			if(sender == this.menuItemExit)
			{
				this.Exit();
			}
			if(sender == this.menuItemCopyNodeName)
			{
				this.CopyNodeName();
			}
			if(sender == this.menuItemFind)
			{
				this.Find();
			}
			if(sender == this.menuItemFindNext)
			{
				this.FindNext();
			}
			if(sender == this.menuItemStatusBar)
			{
				this.DisplayStatusBar();
			}
			if(sender == this.menuItemRefresh)
			{
				this.RefreshData();
			}
			if(sender == this.menuItemAbout)
			{
				this.About();
			}
		}

		// Handler of treeViewData_AfterSelect event
		private void TreeViewData_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// A node with an XRef attribute shows the referenced file's contents; any other node
			// shows its stored attribute lines. Keys are FullPath strings, so two sibling elements
			// with the same display name share one entry.
			if(xrefFileNames[e.Node.FullPath] != null)
			{
				string fileName = (string)xrefFileNames[e.Node.FullPath];

				// A missing referenced file puts an error text in the box instead of throwing.
				if (File.Exists(fileName))
				{
					using (StreamReader sr = new StreamReader(fileName))
					{
						string content = sr.ReadToEnd();

						textBoxDataDetails.Text = content;
					}
				}
				else
				{
					textBoxDataDetails.Text = "ERROR: missing file '" + fileName + "'";
					return;
				}

			}
			else
			{
				string details = (string)attributes[e.Node.FullPath];

				textBoxDataDetails.Text = details;
			}
		}

		// Open a file
		private void Open()
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();

			openFileDlg.Filter = "Vss Diag Files (*.xml)|*.xml|All Files (*.*)|*.*";
			openFileDlg.FileName = "";
			openFileDlg.DefaultExt = ".xml";
			openFileDlg.CheckFileExists = true;
			openFileDlg.CheckPathExists = true;

			if (openFileDlg.ShowDialog() == DialogResult.OK)
			{
				string name = openFileDlg.FileName;

				// The dialog also offers All Files, so this check rejects other extensions,
				// ignoring case.
				if (!name.ToLower().EndsWith(".xml")) 
				{
					MessageBox.Show("The log file must be an XML file!", "File Type Error", MessageBoxButtons.OK, MessageBoxIcon.Error);	
					return;
				}

				// Assume to call XmlTextReader firstly, its format is wrong, use bool  var to determine whether to call ViewData2 or not
				this.bUseViewData2 = false;

				xmlFileName = name;
				// When the user accepts the correction offer, ViewData sets bUseViewData2, and the
				// filtered parse follows here.
				bool result = ViewData(xmlFileName);

				if (!result && this.bUseViewData2)
				{
					result = ViewData2(xmlFileName);
				}

				// Copy, Find and Refresh stay disabled until a load succeeds, and a failed load
				// also disables Find Next, which ensures a selected node exists for CopyNodeName
				// and FindNext.
				this.menuItemCopyNodeName.Enabled = result;
				this.menuItemFind.Enabled = result;
				this.menuItemFindNext.Enabled = this.menuItemFindNext.Enabled && result;
				this.menuItemRefresh.Enabled = result;
			}

		}

		// Exit from application
		private void Exit()
		{
			Application.Exit();
		}

		// Copy the node attributes into system clipboard
		private void CopyNodeName()
		{
			// This item is enabled only after a successful load, and each load selects the first
			// root node.
			string fullpath = this.treeViewData.SelectedNode.FullPath; 
			if(fullpath != null && fullpath != "")
			{
				Clipboard.SetDataObject(fullpath);
			}
		}

		// Show find dialog
		private void Find()
		{
			FindDialog findDialog = new FindDialog();
			// The dialog opens pre-filled with the previous search string.
			findDialog.textBoxFindWhat.Text = this.searchedString;
			if(findDialog.ShowDialog() == DialogResult.OK)
			{
				string str = findDialog.textBoxFindWhat.Text;
				// An empty entry keeps the previous search and leaves Find Next unchanged.
				if(str != null && str != "")
				{
					this.searchedString = str;
					this.menuItemFindNext.Enabled = true;
					this.FindNext();
				}
			}
			findDialog.Close();
		}

		// Find next
		private void FindNext()
		{
			if(this.searchedString != null)
			{
				// The search starts after the selected node. When no later node matches, the
				// selection stays as it is and the search does not wrap.
				TreeNode foundNode =this.AdvDepthFirstSearch(this.searchedString, this.treeViewData.SelectedNode, false);

				if(foundNode != null)
				{
					this.treeViewData.SelectedNode = foundNode;
				}
			}
		}

		// Display status bar or not
		private void DisplayStatusBar()
		{
			// The menu check mark tracks visibility, so it is read before it is flipped.
			if(this.menuItemStatusBar.Checked == true)
			{
				this.MainStatusBar.Hide();
			}
			else
			{
				this.MainStatusBar.Show();
			}

			this.menuItemStatusBar.Checked = !this.menuItemStatusBar.Checked;
		}

		private void RefreshData()
		{
			bool result;
			// Reuses whichever parser the last load settled on, so a file that needed filtering is
			// filtered again.
			if (this.bUseViewData2)
			{
				result = this.ViewData2(xmlFileName);
			}
			else
			{
				result = this.ViewData(xmlFileName);
			}

			// After a failed reload, the items that need a selected node stay disabled until a
			// load succeeds. Refresh stays enabled to load the file again.
			this.menuItemCopyNodeName.Enabled = result;
			this.menuItemFind.Enabled = result;
			this.menuItemFindNext.Enabled = this.menuItemFindNext.Enabled && result;
		}

		// Display about box
		private void About()
		{
			AboutDialog aboutDialog = new AboutDialog();
			aboutDialog.ShowDialog();
		}

		// ViewData using XmlTextReader
		private bool ViewData(string fileName)
		{
			// XRef values are resolved relative to the log file's own folder.
			string basePath = Path.GetDirectoryName(Path.GetFullPath(fileName));

			// The tree and both tables are emptied first, so a failed parse leaves no mix of old
			// and new data.
			this.treeViewData.Nodes.Clear();
			this.attributes.Clear();
			this.xrefFileNames.Clear();

			XmlTextReader rdr = new XmlTextReader(fileName);
			// With no resolver, the reader does not fetch external resources named in the
			// document.
			rdr.XmlResolver = null;

			bool bSuccess = false;
			try
			{
				FillTree(rdr, this.treeViewData.Nodes, basePath);
				// An empty document leaves no root node, so this index throws and is handled as a
				// format error.
				this.treeViewData.SelectedNode = this.treeViewData.Nodes[0];
				this.MainStatusBar.Text = "File: " + fileName;
				bSuccess = true;
			}
			catch
			{
				// xml format error
				System.Windows.Forms.DialogResult userSelect = MessageBox.Show("The XML log file format is incorrect! Do you want VSDIADVIEW to try correcting the error?", "File Format Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
				
				// Only the flag is set here; the callers run ViewData2 when this method returns
				// false.
				if (userSelect == DialogResult.Yes)
				{
					 this.bUseViewData2 = true;
				}

				// Removes any partial tree built before the parse failed.
				this.treeViewData.Nodes.Clear();
				this.attributes.Clear();
				this.textBoxDataDetails.Text = "<no data>";
				this.MainStatusBar.Text = "Vssdiag log file is not loaded";
			}

			rdr.Close();

			return bSuccess;
		}

		// ViewData using byte filter and MemoryStream
		private bool ViewData2(string fileName)
		{
			// Open the XmlTextReader on top of a MemoryStream with correct encoding
			FileInfo fi=new FileInfo(fileName);
			if(!fi.Exists)
			{
				return false;
			}

			// Read the xml data
			FileStream fs = File.OpenRead(fileName);
			byte[] xml = new byte[fi.Length];
			if (xml == null)
			{
				System.Windows.Forms.MessageBox.Show("Out of memory in reading the xml file!", "System Resource Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// The whole file is read into the buffer with a single call.
			fs.Read(xml, 0, xml.Length);
			fs.Close();

			// Filtrate the unnecesary char;
			for (int i = 0; i < xml.Length; i++)
			{
				// Wrong char need to be cut
				if(xml[i]<32||xml[i]>127)
				{
					// Every byte outside 32..127 except tab, LF and CR becomes 127, a character
					// XML 1.0 allows. For example, byte 233 becomes 127, and a two-byte UTF-8
					// character becomes two 127 bytes.
					if (xml[i] != 9 && xml[i] != 10 && xml[i] != 13)
					{
						xml[i] = 127;
					}
				}
			}

			MemoryStream ms = new MemoryStream(xml);		

			string basePath = Path.GetDirectoryName(Path.GetFullPath(fileName));

			this.treeViewData.Nodes.Clear();
			this.attributes.Clear();
			this.xrefFileNames.Clear();

			// Parses the filtered copy in memory rather than the file on disk.
			XmlTextReader rdr = new XmlTextReader(ms);
			rdr.XmlResolver = null;

			bool bSuccess = false;
			try
			{
				FillTree(rdr, this.treeViewData.Nodes, basePath);
				this.treeViewData.SelectedNode = this.treeViewData.Nodes[0];
				this.MainStatusBar.Text = "File: " + fileName;
				bSuccess = true;
			}
			catch
			{	
				// XML file can not be correct even through filter
				System.Windows.Forms.MessageBox.Show("The XML log file format is incorrect!", "File Format Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				this.treeViewData.Nodes.Clear();
				this.attributes.Clear();
				this.textBoxDataDetails.Text = "<no data>";
				this.MainStatusBar.Text = "Vssdiag log file is not loaded";
			}
			
			rdr.Close();	
			ms.Close();

			return bSuccess;				
		}

		// Fill the xml tree into a treeview
		private void FillTree(XmlTextReader rdr, TreeNodeCollection nodes, string basePath)
		{
			// Counts the elements added at this level, so nodes[i] is the node just added, because
			// each call starts with an empty collection.
			int i = 0;

			// Each recursive call reads until its element's EndElement and returns; the top-level
			// call reads to the end of the document.
			while (rdr.Read())
			{
				switch (rdr.NodeType)
				{
					case XmlNodeType.Element:
						// Read before the attribute loop, because MoveToNextAttribute moves the
						// reader onto an attribute node.
						bool bIsEmptyElement = rdr.IsEmptyElement;

						string displayText = "";
						string name = "";
						string xrefFileName = "";
						int imageIndex = 1;
						String key = "";

						// Enumerate all attributes in the current node
						while (rdr.MoveToNextAttribute())
						{
							if (rdr.Name == "_ElementDisplayName")
							{  
								name = rdr.Value;
							}
							else if (rdr.Name == "_ElementIcon")
							{
								// A non-numeric icon value throws, and the caller handles that as
								// a format error.
								imageIndex = int.Parse(rdr.Value);
							}
							else if (rdr.Name == "XRef")
							{
								// For example, base "C:\logs" and XRef "a.txt" give
								// "C:\logs\a.txt".
								xrefFileName = basePath + @"\" + rdr.Value;
							}
							else
							{
								// Every other attribute becomes a "name: value" line shown when
								// the node is selected.
								displayText += rdr.Name + ": " + rdr.Value + "\r\n";
							}
						}

						// An element without _ElementDisplayName gets a node with empty text.
						TreeNode node = nodes.Add(name);
						node.ImageIndex = imageIndex;
						node.SelectedImageIndex = imageIndex;

						key = node.FullPath;
						// A later node with the same FullPath replaces this entry.
						this.attributes[key] = displayText;

						if (xrefFileName != "")
						{
							this.xrefFileNames[key] = xrefFileName;
						}

						// Add subnodes
						if (!bIsEmptyElement)
						{ 
							// Only a non-empty element has children or an end tag to read, so the
							// recursion is skipped for self-closing elements.
							FillTree(rdr, nodes[i].Nodes, basePath);
						}

						i++;
						break;

					case XmlNodeType.EndElement:
						// The end of the current element returns control to the parent's call.
						return;

					case XmlNodeType.Attribute:
						break;

					case XmlNodeType.Text:
						break;
				}
			} 
		}

		// Find node in treeview with name str, excludeSubNodes==true to only find sibling node
		private System.Windows.Forms.TreeNode AdvDepthFirstSearch(string str, System.Windows.Forms.TreeNode node, bool excludeSubNodes)
		{
			// The search goes through three stages in order: the start node's descendants, then
			// its later siblings with their subtrees, then the same walk from each ancestor.
			if (!excludeSubNodes)
			{
				// check the subnodes
				System.Windows.Forms.TreeNode foundNode = this.SubNodeDepthFirstSearch(str, node, true);
				if(foundNode != null)
				{
					return foundNode;
				}
			}

			// Trace: in the tree A{A1,A2},B with A1 selected, A1 has no children, so A2 and its
			// subtree are checked next.
			while(node.NextNode != null)
			{
				node = node.NextNode;

				// check the sibling node
				System.Windows.Forms.TreeNode foundNode = this.SubNodeDepthFirstSearch(str, node, false);
				if(foundNode != null)
				{
					return foundNode;
				}
			}

			// Continuing the trace, climbing to A passes excludeSubNodes true, so A's own subtree
			// is not searched again and B is checked next.
			while(node.Parent != null)
			{
				node = node.Parent;

				// check the parent node
				System.Windows.Forms.TreeNode foundNode = this.AdvDepthFirstSearch(str, node, true);

				if(foundNode != null)
				{
					return foundNode;
				}
			}

			return null;
		}
		
		// Find node in treeview with name str, excludeThisNode==true only find subnode
		private System.Windows.Forms.TreeNode SubNodeDepthFirstSearch(string str, System.Windows.Forms.TreeNode node, bool excludeThisNode)
		{
			// A null start returns null and searches nothing.
			if(node == null)
			{
				return null;
			}

			// Each node is tested before its children, giving pre-order depth-first order.
			if(!excludeThisNode && this.IsSubString(str, node.Text))
			{
				return node;
			}
			else
			{
				IEnumerator iter = node.Nodes.GetEnumerator();
				while(iter.MoveNext())
				{
					System.Windows.Forms.TreeNode foundNode = this.SubNodeDepthFirstSearch(str, (System.Windows.Forms.TreeNode)iter.Current, false);
					if(foundNode != null)
					{
						return foundNode;
					}
				}
			}

			return null;
		}

		// See whether substr is one of the substring form mainstr
		private bool IsSubString(string substr, string mainstr)
		{
			// Both strings are trimmed and compared ignoring case, so "  log " matches
			// "MyLog.txt". A search of only spaces trims to empty and matches the first node
			// visited.
			mainstr = mainstr.Trim();
			substr = substr.Trim();
			int lenmain = mainstr.Length;
			int lensub = substr.Length;

			if(lenmain < lensub)
			{
				return false;
			}

			// Tests every start offset up to lenmain-lensub, inclusive.
			for(int i=0; i <= lenmain-lensub; i++)
			{
				// ignore case
				if(String.Compare(substr, mainstr.Substring(i, lensub), true) == 0)
				{
					return true;
				}
			}

			return false;
		}

		// Load view when vsdiagview.exe start up
		private static string vsdiagviewFileArg = "";
		private void MainWindow_LoadHandler(object sender, System.EventArgs e)
		{
			// Set by Main from the command line; an empty string means the window starts with
			// nothing loaded.
			if (vsdiagviewFileArg.Length != 0)
			{
				xmlFileName = vsdiagviewFileArg;
				this.bUseViewData2 = false;
				bool result = ViewData(xmlFileName);

				if (!result && this.bUseViewData2)
				{
					result = ViewData2(xmlFileName);
				}

				this.menuItemCopyNodeName.Enabled = result;
				this.menuItemFind.Enabled = result;
				// Find Next is not changed here, so it stays disabled until a search is entered.
				this.menuItemRefresh.Enabled = result;
			}
		}
	}
}
