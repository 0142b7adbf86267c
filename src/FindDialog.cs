using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace vsdiagview
{
	// Modal dialog that asks for the string to search for in the tree.
	public class FindDialog : System.Windows.Forms.Form
	{
		// Declare the label, the text box read by MainWindow.Find and the two buttons.
		private System.Windows.Forms.Label labelFindWhat;
		public System.Windows.Forms.TextBox textBoxFindWhat;
		private System.Windows.Forms.Button buttonFindNext;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.IContainer components = null;

		public FindDialog()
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
			this.labelFindWhat = new System.Windows.Forms.Label();
			this.textBoxFindWhat = new System.Windows.Forms.TextBox();
			this.buttonFindNext = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFindWhat
			// 
			this.labelFindWhat.Location = new System.Drawing.Point(8, 12);
			this.labelFindWhat.Name = "labelFindWhat";
			this.labelFindWhat.Size = new System.Drawing.Size(64, 16);
			this.labelFindWhat.TabIndex = 0;
			this.labelFindWhat.Text = "Find what:";
			// 
			// textBoxFindWhat
			// 
			this.textBoxFindWhat.Location = new System.Drawing.Point(72, 8);
			this.textBoxFindWhat.Name = "textBoxFindWhat";
			this.textBoxFindWhat.Size = new System.Drawing.Size(200, 20);
			this.textBoxFindWhat.TabIndex = 1;
			this.textBoxFindWhat.Text = "";
			// 
			// buttonFindNext
			// 
			this.buttonFindNext.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonFindNext.Location = new System.Drawing.Point(280, 8);
			this.buttonFindNext.Name = "buttonFindNext";
			this.buttonFindNext.TabIndex = 2;
			this.buttonFindNext.Text = "Find Next";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(280, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// FindDialog
			// 
			this.AcceptButton = this.buttonFindNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(362, 72);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonFindNext);
			this.Controls.Add(this.textBoxFindWhat);
			this.Controls.Add(this.labelFindWhat);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find";
			this.ResumeLayout(false);

		}
	}
}
