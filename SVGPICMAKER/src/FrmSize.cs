/*
 * Modal dialog for the sheet's grid size. Both counts start at 1 and cannot go below it. Callers
 * read nUDX and nUDY after OK, which is why these two fields are public.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SVGPICMAKER
{
	/// <summary>
	/// シートのコマ数(横X×縦Y)を指定するダイアログ
	/// </summary>
	public class FrmSize : System.Windows.Forms.Form
	{
		/// <summary>
		/// No Maximum is set, so the NumericUpDown default cap of 100 applies to both counts.
		/// </summary>
		public System.Windows.Forms.NumericUpDown nUDX;
		public System.Windows.Forms.NumericUpDown nUDY;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmSize()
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
			this.nUDX = new System.Windows.Forms.NumericUpDown();
			this.nUDY = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nUDX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDY)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "横のコマ数(X)";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// nUDX
			// 
			this.nUDX.Location = new System.Drawing.Point(112, 8);
			this.nUDX.Minimum = new System.Decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			this.nUDX.Name = "nUDX";
			this.nUDX.Size = new System.Drawing.Size(64, 19);
			this.nUDX.TabIndex = 1;
			this.nUDX.Value = new System.Decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "縦のコマ数(Y)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// nUDY
			// 
			this.nUDY.Location = new System.Drawing.Point(112, 32);
			this.nUDY.Minimum = new System.Decimal(new int[] {
																 1,
																 0,
																 0,
																 0});
			this.nUDY.Name = "nUDY";
			this.nUDY.Size = new System.Drawing.Size(64, 19);
			this.nUDY.TabIndex = 3;
			this.nUDY.Value = new System.Decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(16, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 24);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(104, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "キャンセル";
			// 
			// FrmSize
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(192, 96);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nUDX);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nUDY);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmSize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "サイズ設定";
			((System.ComponentModel.ISupportInitialize)(this.nUDX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDY)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
