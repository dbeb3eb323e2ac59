/*
 * Dialog that edits one hint table as text. The caller sets the public hint table before showing
 * the dialog, and Load writes one key=value line per entry. On OK the lines are parsed into a new
 * table that replaces the field. Cancel leaves the field untouched, so a caller can tell a cancel
 * by comparing references.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SVGPICMAKER
{
	/// <summary>
	/// ヒント情報(キーと値の表)を「キー=値」の一行ずつで編集するダイアログ
	/// </summary>
	public class FrmChgHint : System.Windows.Forms.Form
	{
		/// <summary>
		/// Both input and output. It must be set before Load runs, because Load enumerates it.
		/// After OK it refers to a new table.
		/// </summary>
		public Hashtable hint;
		private System.Windows.Forms.TextBox txtHint;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmChgHint()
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
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtHint = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtHint
			// 
			this.txtHint.AcceptsReturn = true;
			this.txtHint.Location = new System.Drawing.Point(0, 0);
			this.txtHint.Multiline = true;
			this.txtHint.Name = "txtHint";
			this.txtHint.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtHint.Size = new System.Drawing.Size(320, 216);
			this.txtHint.TabIndex = 0;
			this.txtHint.Text = "";
			this.txtHint.WordWrap = false;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(152, 224);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 24);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(240, 224);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "キャンセル";
			// 
			// FrmChgHint
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 256);
			this.Controls.Add(this.txtHint);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmChgHint";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ヒント情報編集 (キー=値)";
			this.Load += new System.EventHandler(this.FrmChgHint_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FrmChgHint_Load(object sender, System.EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			// Hashtable enumeration order is not insertion order, so the lines can come out in any
			// order.
			foreach(DictionaryEntry de in hint)
			{
				sb.Append(de.Key+"="+de.Value+"\r\n");
			}
			txtHint.Text = sb.ToString();
		}

		/// <summary>
		/// 各行を最初の「=」で分けて新しい表を作る。空にしてもよい。
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Hashtable h = new Hashtable();
			foreach(string line in txtHint.Lines)
			{
				// Each line splits at the first '=', so "filename=a=b.png" keeps "a=b.png" as the
				// value. Lines with no '=', or with '=' first, are dropped, and a repeated key
				// keeps its last value.
				int i = line.IndexOf('=');
				if(i>0)h[line.Substring(0,i)] = line.Substring(i+1);
			}
			// Every value comes back as a string, even one that was a number before editing.
			hint = h;
			this.DialogResult = DialogResult.OK;
		}
	}
}
