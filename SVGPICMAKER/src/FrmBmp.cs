/*
 * Cuts a rectangular region out of BMP or PNG images and scales it into a small fixed-size frame
 * bitmap. Choosing a file in cboFlist runs LoadPicture, which flattens the image onto bkColor into
 * facebmp and can remap its top-left colour through transbmp. refreshSvgbmp then draws the selRec
 * part of facebmp into svgbmp at GW by GH using the interpolation picked in cboMethod, and the
 * three preview boxes read that result. The frame can be saved to disk or passed to
 * frmMain.SetKoma with a Hashtable of keys that RestorefromHint reads back. selRec, GW, GH,
 * facebmp and svgbmp/svgG are shared by almost every handler, and a frame-size button has to run
 * resizePics before svgG can be drawn into.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace SVGPICMAKER {
	public partial class FrmBmp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Panel pnlControl;
		private System.Windows.Forms.PictureBox picMain;
		private System.Windows.Forms.PictureBox picComposit;
		private System.Windows.Forms.PictureBox picLarge;
		private System.Windows.Forms.PictureBox picSmall;
		private System.Windows.Forms.Button btnLoadDir;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnNext;
		public System.Windows.Forms.FolderBrowserDialog fBDLoad; //READ ONLY
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The loaded image after flattening and optional remapping. Every preview, the svgbmp
		/// redraw and the "backcolor" test in btnSetKoma_Click read it.
		/// </summary>
		private Bitmap facebmp;
		private System.Windows.Forms.Timer tmrBmp;
		private string filename;
		/// <summary>
		/// Selection in facebmp pixel coordinates. It can reach past the image edges, and
		/// refreshSvgbmp fills that outside part with the top-left colour.
		/// </summary>
		private System.Drawing.Rectangle selRec;
		/// <summary>
		/// Selection size taken from nUDWidth and nUDHeight just before each SelectAt call.
		/// </summary>
		private int selw,selh;
		/// <summary>
		/// Pen alpha for the selection frame and the step tmrBmp_Tick adds each tick. The step's
		/// sign flips at 0 and 255.
		/// </summary>
		private int selalpha=0,selalphadelta=30;
		/// <summary>
		/// Passed as the ImageAttributes when svgbmp is drawn over motobmp in picComposit_Paint.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes ia;
		public System.Windows.Forms.Button btnSetKoma;
		/// <summary>
		/// Bitmap given through SetMotoBmp and drawn under svgbmp in picComposit. picComposit stays
		/// blank while it is null.
		/// </summary>
		private Bitmap motobmp;
		/// <summary>
		/// The GW by GH result frame. resizePics replaces it whenever the frame size changes.
		/// </summary>
		private Bitmap svgbmp;//READONLY
		/// <summary>
		/// Graphics bound to svgbmp and created together with it. refreshSvgbmp draws through it.
		/// </summary>
		private Graphics svgG;
		private System.Windows.Forms.Button btnTrans;
		private System.Windows.Forms.Button btnSetCol;
		private System.Windows.Forms.ColorDialog colDialog;
		public System.Windows.Forms.PictureBox pbTrans; //READ ONLY
		private System.Windows.Forms.NumericUpDown nUDWidth;
		private System.Windows.Forms.NumericUpDown nUDHeight;
		private System.Windows.Forms.NumericUpDown nUDRatio;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnAllSelect;
		private System.Windows.Forms.Button btnLoadPos;
		private System.Windows.Forms.Button btnPosAdd;
		private System.Windows.Forms.ComboBox cboPos;
		private System.Windows.Forms.Button btnPosDel;
		private System.Windows.Forms.Button btnSavePos;
		private System.Windows.Forms.OpenFileDialog oFDPos;
		private System.Windows.Forms.SaveFileDialog sFDPos;
		private System.Windows.Forms.ComboBox cboFlist;
		/// <summary>
		/// Receives frames through SetKoma. While it is null, btnSetKoma_Click does nothing.
		/// </summary>
		public FrmMain frmMain; // READ/WRITE
		/// <summary>
		/// Frame width. The size buttons set it to 48 (SVG), 24 (TSG24) or 24 (TSG48), and it stays
		/// 0 until one of them is pressed.
		/// </summary>
		private int GW;
		private System.Windows.Forms.Button btnSVG;
		private System.Windows.Forms.Button btnTSG24;
		private System.Windows.Forms.Button btnTSG48;
		private System.Windows.Forms.Button btnSaveFile;
		public System.Windows.Forms.FolderBrowserDialog fBDTSG; //READ ONLY
		private System.Windows.Forms.SaveFileDialog sFDKoma;
		/// <summary>
		/// Frame height, paired with GW: 64 (SVG), 24 (TSG24) or 48 (TSG48).
		/// </summary>
		private int GH;
		private System.Windows.Forms.Button btnTSGDir;
		private System.Windows.Forms.Button btnSaveTSG;
		/// <summary>
		/// Output folder for btnSaveTSG_Click, which refuses to save while this is empty.
		/// </summary>
		public string tsgdir=""; //READ/WRITE
		/// <summary>
		/// Names for the interpolation modes, in the same order as the cboMethod items. A hint
		/// stores the name, and RestorefromHint turns it back into an index by position.
		/// </summary>
		public string[] methodstrs={"NearestNeighbor","Bilinear","Bicubic","HighQualityBilinear","HighQualityBicubic"}; //READ ONLY
		public System.Windows.Forms.CheckBox chkAutoTrans;//READ ONLY
		public System.Windows.Forms.ComboBox cboMethod; //READ ONLY
		private System.Windows.Forms.Label lblChkUSize;
		private System.Windows.Forms.Button btnSetBkColor;
		/// <summary>
		/// Fill colour behind the image. LoadPicture is the only place that uses it.
		/// </summary>
		private Color bkColor;

		public FrmBmp()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// Starts a message loop with a new FrmBmp as the main window.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new FrmBmp());
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmBmp));
			this.pnlMain = new System.Windows.Forms.Panel();
			this.picMain = new System.Windows.Forms.PictureBox();
			this.pnlControl = new System.Windows.Forms.Panel();
			this.lblChkUSize = new System.Windows.Forms.Label();
			this.cboMethod = new System.Windows.Forms.ComboBox();
			this.chkAutoTrans = new System.Windows.Forms.CheckBox();
			this.cboPos = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.nUDWidth = new System.Windows.Forms.NumericUpDown();
			this.pbTrans = new System.Windows.Forms.PictureBox();
			this.picComposit = new System.Windows.Forms.PictureBox();
			this.picLarge = new System.Windows.Forms.PictureBox();
			this.picSmall = new System.Windows.Forms.PictureBox();
			this.btnPrev = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnLoadDir = new System.Windows.Forms.Button();
			this.btnSetKoma = new System.Windows.Forms.Button();
			this.btnTrans = new System.Windows.Forms.Button();
			this.btnSetCol = new System.Windows.Forms.Button();
			this.nUDHeight = new System.Windows.Forms.NumericUpDown();
			this.nUDRatio = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnAllSelect = new System.Windows.Forms.Button();
			this.btnLoadPos = new System.Windows.Forms.Button();
			this.btnPosAdd = new System.Windows.Forms.Button();
			this.btnPosDel = new System.Windows.Forms.Button();
			this.btnSavePos = new System.Windows.Forms.Button();
			this.btnSVG = new System.Windows.Forms.Button();
			this.btnTSG24 = new System.Windows.Forms.Button();
			this.btnTSG48 = new System.Windows.Forms.Button();
			this.btnSaveFile = new System.Windows.Forms.Button();
			this.btnTSGDir = new System.Windows.Forms.Button();
			this.btnSaveTSG = new System.Windows.Forms.Button();
			this.fBDLoad = new System.Windows.Forms.FolderBrowserDialog();
			this.tmrBmp = new System.Windows.Forms.Timer(this.components);
			this.colDialog = new System.Windows.Forms.ColorDialog();
			this.oFDPos = new System.Windows.Forms.OpenFileDialog();
			this.sFDPos = new System.Windows.Forms.SaveFileDialog();
			this.cboFlist = new System.Windows.Forms.ComboBox();
			this.fBDTSG = new System.Windows.Forms.FolderBrowserDialog();
			this.sFDKoma = new System.Windows.Forms.SaveFileDialog();
			this.btnSetBkColor = new System.Windows.Forms.Button();
			this.pnlMain.SuspendLayout();
			this.pnlControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nUDWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDRatio)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.AutoScroll = true;
			this.pnlMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlMain.Controls.Add(this.picMain);
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(224, 208);
			this.pnlMain.TabIndex = 0;
			this.pnlMain.TabStop = true;
			this.pnlMain.Click += new System.EventHandler(this.pnlMain_Click);
			// 
			// picMain
			// 
			this.picMain.Location = new System.Drawing.Point(0, 0);
			this.picMain.Name = "picMain";
			this.picMain.TabIndex = 0;
			this.picMain.TabStop = false;
			this.picMain.Click += new System.EventHandler(this.picMain_Click);
			this.picMain.Paint += new System.Windows.Forms.PaintEventHandler(this.picMain_Paint);
			this.picMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picMain_MouseMove);
			// 
			// pnlControl
			// 
			this.pnlControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlControl.Controls.Add(this.btnSetBkColor);
			this.pnlControl.Controls.Add(this.lblChkUSize);
			this.pnlControl.Controls.Add(this.cboMethod);
			this.pnlControl.Controls.Add(this.chkAutoTrans);
			this.pnlControl.Controls.Add(this.cboPos);
			this.pnlControl.Controls.Add(this.label1);
			this.pnlControl.Controls.Add(this.nUDWidth);
			this.pnlControl.Controls.Add(this.pbTrans);
			this.pnlControl.Controls.Add(this.picComposit);
			this.pnlControl.Controls.Add(this.picLarge);
			this.pnlControl.Controls.Add(this.picSmall);
			this.pnlControl.Controls.Add(this.btnPrev);
			this.pnlControl.Controls.Add(this.btnNext);
			this.pnlControl.Controls.Add(this.btnLoadDir);
			this.pnlControl.Controls.Add(this.btnSetKoma);
			this.pnlControl.Controls.Add(this.btnTrans);
			this.pnlControl.Controls.Add(this.btnSetCol);
			this.pnlControl.Controls.Add(this.nUDHeight);
			this.pnlControl.Controls.Add(this.nUDRatio);
			this.pnlControl.Controls.Add(this.label2);
			this.pnlControl.Controls.Add(this.label3);
			this.pnlControl.Controls.Add(this.btnAllSelect);
			this.pnlControl.Controls.Add(this.btnLoadPos);
			this.pnlControl.Controls.Add(this.btnPosAdd);
			this.pnlControl.Controls.Add(this.btnPosDel);
			this.pnlControl.Controls.Add(this.btnSavePos);
			this.pnlControl.Controls.Add(this.btnSVG);
			this.pnlControl.Controls.Add(this.btnTSG24);
			this.pnlControl.Controls.Add(this.btnTSG48);
			this.pnlControl.Controls.Add(this.btnSaveFile);
			this.pnlControl.Controls.Add(this.btnTSGDir);
			this.pnlControl.Controls.Add(this.btnSaveTSG);
			this.pnlControl.Location = new System.Drawing.Point(232, 0);
			this.pnlControl.Name = "pnlControl";
			this.pnlControl.Size = new System.Drawing.Size(192, 496);
			this.pnlControl.TabIndex = 1;
			// 
			// lblChkUSize
			// 
			this.lblChkUSize.BackColor = System.Drawing.Color.MistyRose;
			this.lblChkUSize.Location = new System.Drawing.Point(48, 152);
			this.lblChkUSize.Name = "lblChkUSize";
			this.lblChkUSize.Size = new System.Drawing.Size(144, 16);
			this.lblChkUSize.TabIndex = 11;
			this.lblChkUSize.Text = "<< この部分は\\u側見切れ";
			this.lblChkUSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblChkUSize.Click += new System.EventHandler(this.lblChkUSize_Click);
			// 
			// cboMethod
			// 
			this.cboMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboMethod.Items.AddRange(new object[] {
															"ニアレストネイバー",
															"バイリニア",
															"バイキュービック",
															"高品質バイリニア",
															"高品質バイキュービック"});
			this.cboMethod.Location = new System.Drawing.Point(48, 192);
			this.cboMethod.Name = "cboMethod";
			this.cboMethod.Size = new System.Drawing.Size(144, 20);
			this.cboMethod.TabIndex = 10;
			this.cboMethod.SelectedIndexChanged += new System.EventHandler(this.cboMethod_SelectedIndexChanged);
			// 
			// chkAutoTrans
			// 
			this.chkAutoTrans.Checked = true;
			this.chkAutoTrans.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoTrans.Location = new System.Drawing.Point(8, 312);
			this.chkAutoTrans.Name = "chkAutoTrans";
			this.chkAutoTrans.TabIndex = 9;
			this.chkAutoTrans.Text = "自動的に色抜き";
			// 
			// cboPos
			// 
			this.cboPos.Location = new System.Drawing.Point(0, 336);
			this.cboPos.Name = "cboPos";
			this.cboPos.Size = new System.Drawing.Size(192, 20);
			this.cboPos.TabIndex = 8;
			this.cboPos.SelectedIndexChanged += new System.EventHandler(this.cboPos_SelectedIndexChanged);
			this.cboPos.SelectionChangeCommitted += new System.EventHandler(this.cboPos_SelectionChangeCommitted);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 264);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 23);
			this.label1.TabIndex = 6;
			this.label1.Text = "W";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// nUDWidth
			// 
			this.nUDWidth.Location = new System.Drawing.Point(16, 264);
			this.nUDWidth.Maximum = new System.Decimal(new int[] {
																	 9999,
																	 0,
																	 0,
																	 0});
			this.nUDWidth.Name = "nUDWidth";
			this.nUDWidth.Size = new System.Drawing.Size(40, 19);
			this.nUDWidth.TabIndex = 5;
			this.nUDWidth.ValueChanged += new System.EventHandler(this.nUDWH_ValueChanged);
			this.nUDWidth.Leave += new System.EventHandler(this.nUDWH_ValueChanged);
			// 
			// pbTrans
			// 
			this.pbTrans.BackColor = System.Drawing.Color.White;
			this.pbTrans.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbTrans.Location = new System.Drawing.Point(64, 288);
			this.pbTrans.Name = "pbTrans";
			this.pbTrans.Size = new System.Drawing.Size(64, 24);
			this.pbTrans.TabIndex = 4;
			this.pbTrans.TabStop = false;
			// 
			// picComposit
			// 
			this.picComposit.BackColor = System.Drawing.Color.Black;
			this.picComposit.Location = new System.Drawing.Point(0, 24);
			this.picComposit.Name = "picComposit";
			this.picComposit.Size = new System.Drawing.Size(96, 128);
			this.picComposit.TabIndex = 2;
			this.picComposit.TabStop = false;
			this.picComposit.Paint += new System.Windows.Forms.PaintEventHandler(this.picComposit_Paint);
			// 
			// picLarge
			// 
			this.picLarge.BackColor = System.Drawing.Color.Black;
			this.picLarge.Location = new System.Drawing.Point(96, 24);
			this.picLarge.Name = "picLarge";
			this.picLarge.Size = new System.Drawing.Size(96, 128);
			this.picLarge.TabIndex = 2;
			this.picLarge.TabStop = false;
			this.picLarge.Paint += new System.Windows.Forms.PaintEventHandler(this.picLarge_Paint);
			// 
			// picSmall
			// 
			this.picSmall.BackColor = System.Drawing.Color.Black;
			this.picSmall.Location = new System.Drawing.Point(0, 152);
			this.picSmall.Name = "picSmall";
			this.picSmall.Size = new System.Drawing.Size(48, 64);
			this.picSmall.TabIndex = 2;
			this.picSmall.TabStop = false;
			this.picSmall.Paint += new System.Windows.Forms.PaintEventHandler(this.picSmall_Paint);
			// 
			// btnPrev
			// 
			this.btnPrev.Location = new System.Drawing.Point(48, 168);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(72, 24);
			this.btnPrev.TabIndex = 3;
			this.btnPrev.Text = "<<前の画像";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(120, 168);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(72, 24);
			this.btnNext.TabIndex = 3;
			this.btnNext.Text = "次の画像>>";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnLoadDir
			// 
			this.btnLoadDir.Location = new System.Drawing.Point(0, 0);
			this.btnLoadDir.Name = "btnLoadDir";
			this.btnLoadDir.Size = new System.Drawing.Size(192, 24);
			this.btnLoadDir.TabIndex = 3;
			this.btnLoadDir.Text = "読み込みディレクトリ設定";
			this.btnLoadDir.Click += new System.EventHandler(this.btnLoadDir_Click);
			// 
			// btnSetKoma
			// 
			this.btnSetKoma.Location = new System.Drawing.Point(0, 216);
			this.btnSetKoma.Name = "btnSetKoma";
			this.btnSetKoma.Size = new System.Drawing.Size(192, 23);
			this.btnSetKoma.TabIndex = 3;
			this.btnSetKoma.Text = "この画像をコマに設定";
			this.btnSetKoma.Click += new System.EventHandler(this.btnSetKoma_Click);
			// 
			// btnTrans
			// 
			this.btnTrans.Location = new System.Drawing.Point(0, 288);
			this.btnTrans.Name = "btnTrans";
			this.btnTrans.Size = new System.Drawing.Size(64, 23);
			this.btnTrans.TabIndex = 3;
			this.btnTrans.Text = "色抜き";
			this.btnTrans.Click += new System.EventHandler(this.btnTrans_Click);
			// 
			// btnSetCol
			// 
			this.btnSetCol.Location = new System.Drawing.Point(128, 288);
			this.btnSetCol.Name = "btnSetCol";
			this.btnSetCol.Size = new System.Drawing.Size(64, 23);
			this.btnSetCol.TabIndex = 3;
			this.btnSetCol.Text = "設定";
			this.btnSetCol.Click += new System.EventHandler(this.btnSetCol_Click);
			// 
			// nUDHeight
			// 
			this.nUDHeight.Location = new System.Drawing.Point(80, 264);
			this.nUDHeight.Maximum = new System.Decimal(new int[] {
																	  9999,
																	  0,
																	  0,
																	  0});
			this.nUDHeight.Name = "nUDHeight";
			this.nUDHeight.Size = new System.Drawing.Size(40, 19);
			this.nUDHeight.TabIndex = 5;
			this.nUDHeight.ValueChanged += new System.EventHandler(this.nUDWH_ValueChanged);
			this.nUDHeight.Leave += new System.EventHandler(this.nUDWH_ValueChanged);
			// 
			// nUDRatio
			// 
			this.nUDRatio.Increment = new System.Decimal(new int[] {
																	   25,
																	   0,
																	   0,
																	   0});
			this.nUDRatio.Location = new System.Drawing.Point(144, 264);
			this.nUDRatio.Maximum = new System.Decimal(new int[] {
																	 9999,
																	 0,
																	 0,
																	 0});
			this.nUDRatio.Name = "nUDRatio";
			this.nUDRatio.Size = new System.Drawing.Size(48, 19);
			this.nUDRatio.TabIndex = 5;
			this.nUDRatio.ValueChanged += new System.EventHandler(this.nUDRatio_ValueChanged);
			this.nUDRatio.Leave += new System.EventHandler(this.nUDRatio_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(64, 264);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "H";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(128, 264);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "％";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnAllSelect
			// 
			this.btnAllSelect.Location = new System.Drawing.Point(0, 240);
			this.btnAllSelect.Name = "btnAllSelect";
			this.btnAllSelect.Size = new System.Drawing.Size(192, 23);
			this.btnAllSelect.TabIndex = 3;
			this.btnAllSelect.Text = "全体を選択";
			this.btnAllSelect.Click += new System.EventHandler(this.btnAllSelect_Click);
			// 
			// btnLoadPos
			// 
			this.btnLoadPos.Location = new System.Drawing.Point(0, 384);
			this.btnLoadPos.Name = "btnLoadPos";
			this.btnLoadPos.Size = new System.Drawing.Size(96, 23);
			this.btnLoadPos.TabIndex = 3;
			this.btnLoadPos.Text = "読み込み";
			this.btnLoadPos.Click += new System.EventHandler(this.btnLoadPos_Click);
			// 
			// btnPosAdd
			// 
			this.btnPosAdd.Location = new System.Drawing.Point(0, 360);
			this.btnPosAdd.Name = "btnPosAdd";
			this.btnPosAdd.Size = new System.Drawing.Size(96, 23);
			this.btnPosAdd.TabIndex = 3;
			this.btnPosAdd.Text = "位置追加";
			this.btnPosAdd.Click += new System.EventHandler(this.btnPosAdd_Click);
			// 
			// btnPosDel
			// 
			this.btnPosDel.Location = new System.Drawing.Point(96, 360);
			this.btnPosDel.Name = "btnPosDel";
			this.btnPosDel.Size = new System.Drawing.Size(96, 23);
			this.btnPosDel.TabIndex = 3;
			this.btnPosDel.Text = "位置削除";
			this.btnPosDel.Click += new System.EventHandler(this.btnPosDel_Click);
			// 
			// btnSavePos
			// 
			this.btnSavePos.Location = new System.Drawing.Point(96, 384);
			this.btnSavePos.Name = "btnSavePos";
			this.btnSavePos.Size = new System.Drawing.Size(96, 23);
			this.btnSavePos.TabIndex = 3;
			this.btnSavePos.Text = "保存";
			this.btnSavePos.Click += new System.EventHandler(this.btnSavePos_Click);
			// 
			// btnSVG
			// 
			this.btnSVG.Location = new System.Drawing.Point(0, 424);
			this.btnSVG.Name = "btnSVG";
			this.btnSVG.Size = new System.Drawing.Size(64, 23);
			this.btnSVG.TabIndex = 3;
			this.btnSVG.Text = "SVG";
			this.btnSVG.Click += new System.EventHandler(this.btnSVG_Click);
			// 
			// btnTSG24
			// 
			this.btnTSG24.Location = new System.Drawing.Point(64, 424);
			this.btnTSG24.Name = "btnTSG24";
			this.btnTSG24.Size = new System.Drawing.Size(64, 23);
			this.btnTSG24.TabIndex = 3;
			this.btnTSG24.Text = "TSG24";
			this.btnTSG24.Click += new System.EventHandler(this.btnTSG24_Click);
			// 
			// btnTSG48
			// 
			this.btnTSG48.Location = new System.Drawing.Point(128, 424);
			this.btnTSG48.Name = "btnTSG48";
			this.btnTSG48.Size = new System.Drawing.Size(64, 23);
			this.btnTSG48.TabIndex = 3;
			this.btnTSG48.Text = "TSG48";
			this.btnTSG48.Click += new System.EventHandler(this.btnTSG48_Click);
			// 
			// btnSaveFile
			// 
			this.btnSaveFile.Location = new System.Drawing.Point(0, 448);
			this.btnSaveFile.Name = "btnSaveFile";
			this.btnSaveFile.Size = new System.Drawing.Size(192, 23);
			this.btnSaveFile.TabIndex = 3;
			this.btnSaveFile.Text = "この画像を単独保存";
			this.btnSaveFile.Click += new System.EventHandler(this.btnSaveFile_Click);
			// 
			// btnTSGDir
			// 
			this.btnTSGDir.Location = new System.Drawing.Point(0, 472);
			this.btnTSGDir.Name = "btnTSGDir";
			this.btnTSGDir.Size = new System.Drawing.Size(96, 23);
			this.btnTSGDir.TabIndex = 3;
			this.btnTSGDir.Text = "TSGDir設定";
			this.btnTSGDir.Click += new System.EventHandler(this.btnTSGDir_Click);
			// 
			// btnSaveTSG
			// 
			this.btnSaveTSG.Location = new System.Drawing.Point(96, 472);
			this.btnSaveTSG.Name = "btnSaveTSG";
			this.btnSaveTSG.Size = new System.Drawing.Size(96, 23);
			this.btnSaveTSG.TabIndex = 3;
			this.btnSaveTSG.Text = "TSG保存";
			this.btnSaveTSG.Click += new System.EventHandler(this.btnSaveTSG_Click);
			// 
			// fBDLoad
			// 
			this.fBDLoad.Description = "サーフィス画像のあるディレクトリを指定";
			// 
			// tmrBmp
			// 
			this.tmrBmp.Tick += new System.EventHandler(this.tmrBmp_Tick);
			// 
			// colDialog
			// 
			this.colDialog.AnyColor = true;
			this.colDialog.FullOpen = true;
			this.colDialog.ShowHelp = true;
			// 
			// oFDPos
			// 
			this.oFDPos.AddExtension = false;
			this.oFDPos.Filter = "位置情報データ(*.pos)|*.pos"; this.oFDPos.RestoreDirectory = true;
			this.oFDPos.Title = "位置情報読み込み";
			// 
			// sFDPos
			// 
			this.sFDPos.DefaultExt = "pos";
			this.sFDPos.Filter = "位置情報データ(*.pos)|*.pos"; this.sFDPos.RestoreDirectory = true;
			this.sFDPos.Title = "位置情報保存";
			// 
			// cboFlist
			// 
			this.cboFlist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFlist.Location = new System.Drawing.Point(0, 512);
			this.cboFlist.MaxDropDownItems = 10;
			this.cboFlist.Name = "cboFlist";
			this.cboFlist.Size = new System.Drawing.Size(424, 20);
			this.cboFlist.TabIndex = 9;
			this.cboFlist.SelectedIndexChanged += new System.EventHandler(this.cboFlist_SelectedIndexChanged);
			// 
			// fBDTSG
			// 
			this.fBDTSG.Description = "TSG画像保存ディレクトリを指定";
			// 
			// sFDKoma
			// 
			this.sFDKoma.DefaultExt = "png";
			this.sFDKoma.Filter = "PNG形式(*.png)|*.png|JPG形式(*.jpg)|*.jpg|GIF形式(*.gif)|*.gif|BMP形式(*.bmp)|*bmp"; this.sFDKoma.RestoreDirectory = true;
			this.sFDKoma.Title = "切り出した画像を保存";
			// 
			// btnSetBkColor
			// 
			this.btnSetBkColor.Location = new System.Drawing.Point(128, 312);
			this.btnSetBkColor.Name = "btnSetBkColor";
			this.btnSetBkColor.Size = new System.Drawing.Size(64, 24);
			this.btnSetBkColor.TabIndex = 12;
			this.btnSetBkColor.Text = "背景色";
			this.btnSetBkColor.Click += new System.EventHandler(this.btnSetBkColor_Click);
			// 
			// FrmBmp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(432, 533);
			this.Controls.Add(this.pnlControl);
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.cboFlist);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "FrmBmp";
			this.Text = "SPAM スプライトエディタ";
			this.Resize += new System.EventHandler(this.FrmBmp_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmBmp_Closing);
			this.Load += new System.EventHandler(this.FrmBmp_Load);
			this.pnlMain.ResumeLayout(false);
			this.pnlControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nUDWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUDRatio)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The control panel stays on the right at a fixed width, the file list spans the bottom,
		/// and the image panel takes the rest.
		/// </summary>
		void ResizeLayout() {
			pnlControl.Left=ClientSize.Width-pnlControl.Width;
			// Both panels stop above the file list, which sits at the bottom.
			pnlControl.Height=ClientSize.Height-cboFlist.Height;
			pnlMain.Width=pnlControl.Left;
			pnlMain.Height=ClientSize.Height-cboFlist.Height;
			cboFlist.Width=ClientSize.Width;
			cboFlist.Top=ClientSize.Height-cboFlist.Height;
		}

		private void btnLoadDir_Click(object sender, System.EventArgs e)
		{
			// A cancelled dialog keeps the current file list.
			DialogResult ret=this.fBDLoad.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			LoadPictures(this.fBDLoad.SelectedPath);
		}

		private void FrmBmp_Resize(object sender, System.EventArgs e)
		{
			ResizeLayout();
		}

		/// <summary>
		/// BMP files come first, then PNG files. Setting SelectedIndex loads the first one. A
		/// folder with neither type leaves the current list untouched.
		/// </summary>
		public void LoadPictures(string path) {
			//ディレクトリ内のファイルリストの取得

			string[] bmpfiles=Directory.GetFiles(path,"*.bmp");
			string[] pngfiles=Directory.GetFiles(path,"*.png");
			// For example, 3 BMP files and 2 PNG files give 5 entries, with the BMP files at
			// indexes 0 to 2.
			int filecount=bmpfiles.Length+pngfiles.Length;
			if(filecount==0)
				return;

			string[] files=new string[filecount];
			for(int i=0;i<bmpfiles.Length;i++)
				files[i]=bmpfiles[i];
			for(int i=0;i<pngfiles.Length;i++)
				files[i+bmpfiles.Length]=pngfiles[i];

			// Clear leaves no selection, so setting index 0 always counts as a change. That raises
			// cboFlist_SelectedIndexChanged, which loads the first file.
			this.cboFlist.Items.Clear();
			this.cboFlist.Items.AddRange(files);
			this.cboFlist.SelectedIndex=0;
		}
		/// <summary>
		/// Decodes the file named by cboFlist.Text into facebmp, optionally remaps its background,
		/// then shows it and redraws the frame and previews.
		/// </summary>
		private void LoadPicture() {
			if(this.cboFlist.Items.Count==0)
				return;

			// The image is flattened onto bkColor in a 32bpp RGB bitmap, so transparent PNG areas take
			// bkColor. Copying into buf before closing the stream keeps facebmp free of the stream
			// that Image.FromStream reads from.
			this.filename=this.cboFlist.Text;
			// Kept null until the open succeeds, so the catch closes only a stream that was
			// actually opened.
			FileStream fstr=null;
			try {
				fstr=File.Open(this.filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				this.facebmp=(Bitmap)Image.FromStream(fstr);
				// Format32bppRgb has no alpha channel, so the flattened copy is fully opaque.
				Bitmap buf=new Bitmap(this.facebmp.Width,this.facebmp.Height,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				Graphics gra=Graphics.FromImage(buf);

				// bkColor で塗りつぶし
				SolidBrush br=new SolidBrush(bkColor);
				gra.FillRectangle(br,0,0,buf.Width,buf.Height);

				// さらにファイルに書かれていた画像を描画
				gra.DrawImage(this.facebmp,0,0,this.facebmp.Width,this.facebmp.Height);
				gra.Dispose();
				this.facebmp=buf;
				fstr.Close();
			} catch(Exception ex) {
				if(fstr!=null)fstr.Close();
				MessageBox.Show(this,"画像ファイル読み込みに失敗しました\r\n"+ex.Message,
					"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				// A file that fails to load is dropped from the list, so Prev and Next skip it
				// afterwards.
				this.cboFlist.Items.Remove(this.filename);
			}
			// Stops only when no image has ever been decoded into facebmp.
			if(this.facebmp==null)
				return;
			// chkAutoTrans starts checked, so by default every load remaps the top-left colour to
			// the pbTrans colour.
			if(this.chkAutoTrans.Checked)
				this.transbmp();

			this.picMain.Image=this.facebmp;
			// picMain is sized to the image so that pnlMain's AutoScroll can scroll over all of
			// it.
			this.picMain.Size=this.facebmp.Size;

			this.refreshSvgbmp();

			this.picSmall.Refresh();
			this.picLarge.Refresh();
			this.picComposit.Refresh();
		}

		/// <summary>
		/// Closing only hides the form, so the same instance and its state are reused.
		/// </summary>
		private void FrmBmp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Visible=false;
			e.Cancel=true;
		}

		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			if(this.cboFlist.Items.Count==0)
				return;
			int index=this.cboFlist.SelectedIndex-1;
			// Going back from the first file wraps to the last one.
			if(index<0)index=this.cboFlist.Items.Count-1;
			this.cboFlist.SelectedIndex=index;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if(this.cboFlist.Items.Count==0)
				return;
			int index=this.cboFlist.SelectedIndex+1;
			// Going forward from the last file wraps to the first one.
			if(index>=this.cboFlist.Items.Count)index=0;
			this.cboFlist.SelectedIndex=index;
		}

		private void picMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a drag with the left button moves the selection.
			if(e.Button!=MouseButtons.Left)return;
			this.SelectAt(e.X,e.Y);
		}

		/// <summary>
		/// Only the coordinates before the first '/' are rewritten, and any label after it is kept.
		/// For example, "0_0_48_64/smile" becomes "10_20_58_84/smile" after the selection moves to
		/// 10,20.
		/// </summary>
		void RefreshAll() {
			int index=this.cboPos.Text.IndexOf('/');
			string suf;
			if(index==-1) {
				suf="";
			} else {
				suf=this.cboPos.Text.Substring(index);
			}
			this.cboPos.Text=rec2str(this.selRec)+suf;
			// Brings the W, H and % boxes in line with the new selRec.
			checkRatio();

			this.picSmall.Refresh();
			this.picLarge.Refresh();
			this.picComposit.Refresh();
		}

		/// <summary>
		/// The percentage is set only when width and height scale equally. For example, a 96x128
		/// selection on a 48x64 frame gives 2.0, so the value is 200. Otherwise the box turns pink
		/// and keeps its value. Changing nUDWidth or nUDHeight here raises nUDWH_ValueChanged.
		/// </summary>
		void checkRatio() {
			// There is no frame to compare with until a size button has set GW and GH.
			if(this.GW==0||this.GH==0)return;
			double awidth=(double)this.selRec.Width/GW;
			double aheight=(double)this.selRec.Height/GH;
			int width=this.selRec.Width,height=this.selRec.Height;
			// This is an exact double comparison. For example, on 48x64 a 72x96 selection gives
			// 1.5 and 1.5, so 150, while 72x100 gives 1.5 and 1.5625, so pink.
			if(awidth!=aheight) {
				this.nUDRatio.BackColor=Color.MistyRose;
			} else {
				this.nUDRatio.BackColor=SystemColors.Window;
				// Setting nUDRatio raises nUDRatio_ValueChanged, which rewrites W and H from GW
				// and GH. With equal scales that gives the same numbers back: 125% of 48x64 is
				// 60x80.
				this.nUDRatio.Value=(int)(awidth*100);
			}
			if(width!=this.nUDWidth.Value) {
				this.nUDWidth.Value=width;
			}
			if(height!=this.nUDHeight.Value) {
				this.nUDHeight.Value=height;
			}
		}

		/// <summary>
		/// The alpha steps by 30 and bounces between 0 and 255, so the selection frame pulses.
		/// </summary>
		private void tmrBmp_Tick(object sender, System.EventArgs e)
		{
			//アルファ値の計算
			selalpha+=selalphadelta;
			// Tracing from 0: 30, 60 … 240, then 270 is clamped to 255 and the step becomes -30.
			// The count goes down to 15, then -15 is clamped to 0 and the step turns positive
			// again.
			if(selalpha<0) {
				selalpha=0;
				selalphadelta=-selalphadelta;
			} else if(selalpha>255) {
				selalpha=255;
				selalphadelta=-selalphadelta;
			}

			//イベント発生
			this.picMain.Refresh();
		}

		private void picMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(this.facebmp==null)
				return;
			//枠の強調
			Pen pen=new Pen(Color.FromArgb(this.selalpha,255,0,0),3);
			e.Graphics.DrawRectangle(pen,this.selRec);
			pen.Dispose();
		}

		private void picComposit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(this.facebmp==null)return;
			if(this.motobmp==null)return;

			// Nearest-neighbour scaling keeps each frame pixel as a sharp 2x2 block.
			e.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			// motobmp is drawn first, and svgbmp is drawn over it through ia. Both use only the
			// top-left GW by GH pixels.
			e.Graphics.DrawImage(this.motobmp,
				new Rectangle(0,0,this.picComposit.Width+1,this.picComposit.Height+1),
				new Rectangle(0,0,this.GW,this.GH),GraphicsUnit.Pixel);
			e.Graphics.DrawImage(this.svgbmp,
				new Rectangle(0,0,this.picComposit.Width+1,this.picComposit.Height+1),
				0,0,this.GW,this.GH,GraphicsUnit.Pixel,this.ia);
		}

		private void picLarge_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(this.facebmp==null)
				return;
			e.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			// A 2x view of svgbmp, drawn without rebuilding it.
			e.Graphics.DrawImage(this.svgbmp,
				new Rectangle(0,0,this.picLarge.Width+1,this.picLarge.Height+1),
				new Rectangle(0,0,this.GW,this.GH),GraphicsUnit.Pixel);
		}

		private void picSmall_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(this.facebmp==null)return;
			// svgbmp is rebuilt here, so picSmall must refresh before picLarge and picComposit,
			// which only read svgbmp. RefreshAll and LoadPicture keep that order.
			this.refreshSvgbmp();
			//設定操作後の結果表示
			e.Graphics.DrawImage(this.svgbmp,
				new Rectangle(0,0,this.GW,this.GH),
				new Rectangle(0,0,this.GW,this.GH),GraphicsUnit.Pixel);
		}

		/// <summary>
		/// The case order must match both the cboMethod items and methodstrs. The fill with the
		/// top-left pixel colour covers any part of selRec that lies outside the image, so those
		/// areas look like background. svgG only exists once an SVG or TSG size button has run
		/// resizePics.
		/// </summary>
		private void refreshSvgbmp() {
			switch(cboMethod.SelectedIndex) {
				case 0: this.svgG.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor; break;
				case 1: this.svgG.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.Bilinear; break;
				case 2: this.svgG.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.Bicubic; break;
				case 3: this.svgG.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear; break;
				case 4: this.svgG.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; break;
			}
			this.svgG.FillRectangle(new SolidBrush(this.facebmp.GetPixel(0,0)),0,0,GW,GH);
			// selRec is scaled into the whole frame. For example, a 96x128 selection on a 48x64
			// frame is halved in each direction.
			this.svgG.DrawImage(this.facebmp,
				new Rectangle(0,0,GW,GH),selRec,GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Matrix33 scales each pixel's alpha, where 1 is unchanged and 0 is invisible.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes GetAlphaImageAtt(float alpha) {
			// A new ColorMatrix is the identity, so alpha is the only value that changes.
			System.Drawing.Imaging.ColorMatrix cm=new System.Drawing.Imaging.ColorMatrix();
			cm.Matrix33=alpha;
			System.Drawing.Imaging.ImageAttributes ia=new System.Drawing.Imaging.ImageAttributes();
			ia.SetColorMatrix(cm,System.Drawing.Imaging.ColorMatrixFlag.Default,System.Drawing.Imaging.ColorAdjustType.Bitmap);
			// Each call returns a new ImageAttributes object.
			return ia;
		}

		public void SetMotoBmp(Bitmap bmp) {
			// Stores the caller's bitmap object, not a copy of it.
			this.motobmp=bmp;
			this.picComposit.Refresh();
		}

		private void btnSetKoma_Click(object sender, System.EventArgs e)
		{
			// Nothing happens until both a receiving form and a loaded file exist.
			if(this.frmMain==null) {
				return;
			}
			if(this.filename==null) {
				return;
			}
			//コマ情報の生成
			string strf=Path.GetFileNameWithoutExtension(this.filename);
			// For example, "surface12.png" gives faceno 12. A name without digits leaves the
			// "faceno" key out.
			int fn=filename2number(strf);

			Hashtable hint=new Hashtable();
			if(fn!=-1)hint.Add("faceno",fn);
			// The file name and its folder are stored apart, and RestorefromHint joins them again
			// with Path.Combine.
			hint.Add("filename",Path.GetFileName(this.filename));
			//まるまる使っているとは限らないので
			hint.Add("filepath",Path.GetDirectoryName(this.filename));
			hint.Add("rectangle",rec2str(this.selRec));
			// The top-left pixel only equals the pbTrans colour when the remap has been applied
			// (or the image already used that colour), so "backcolor" is stored only in that case.
			if(this.facebmp.GetPixel(0,0).R==pbTrans.BackColor.R && this.facebmp.GetPixel(0,0).G==pbTrans.BackColor.G
				&& this.facebmp.GetPixel(0,0).B==pbTrans.BackColor.B) {
				//色抜きをした場合は見た目への変化を保存しておく
				hint.Add("backcolor",color2str(this.pbTrans.BackColor));
			}
			// The mode is stored by name, so the hint does not depend on the order of the list
			// items.
			hint.Add("method",this.methodstrs[cboMethod.SelectedIndex]);

			this.frmMain.SetKoma(this.svgbmp,hint);
		}

		/// <summary>
		/// The format is "R-G-B", for example "255-0-0". Alpha is not kept.
		/// </summary>
		static public string color2str(Color col) {
			// For example, Color.FromArgb(128,255,0,0) gives "255-0-0".
			return col.R+"-"+col.G+"-"+col.B;
		}
		/// <summary>
		/// Text without exactly three parts gives White. A part that isn't a number throws.
		/// </summary>
		static public Color str2color(string str) {
			Color ret=Color.White;
			// For example, "12-34-56" gives RGB 12,34,56 and "12-34" gives White. A number outside
			// 0 to 255 makes FromArgb throw.
			string[] strs=str.Split(new char[1]{'-'});
			if(strs.Length==3)
				ret=Color.FromArgb(int.Parse(strs[0]),int.Parse(strs[1]),int.Parse(strs[2]));
			return ret;
		}

		private void btnTrans_Click(object sender, System.EventArgs e)
		{
			// Reloading first means the remap always starts from the file's own colours, not from
			// an image that was already remapped.
			LoadPicture(); //これをしないと色抜きでちらつく
			// When chkAutoTrans is on, LoadPicture has already remapped the image. This second
			// pass then maps the pbTrans colour onto itself, so the image does not change.
			this.transbmp();
			// picMain has to be pointed at the new facebmp object that transbmp made.
			this.picMain.Image=facebmp;
			RefreshAll();
		}
		/// <summary>
		/// The top-left pixel is taken as the background colour, and every pixel of exactly that
		/// colour is remapped to the colour shown in pbTrans. The result is a new 32bpp RGB bitmap that
		/// replaces facebmp.
		/// </summary>
		private void transbmp() {
			if(this.facebmp==null)return;
			Bitmap ret=new Bitmap(this.facebmp.Width,this.facebmp.Height,
				System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			System.Drawing.Imaging.ColorMap[] cmap=new System.Drawing.Imaging.ColorMap[1];
			cmap[0]=new System.Drawing.Imaging.ColorMap();
			// Only pixels that match this colour exactly are remapped. GetPixel(0,0) needs an
			// image at least one pixel wide and high.
			cmap[0].OldColor=this.facebmp.GetPixel(0,0);
			cmap[0].NewColor=this.pbTrans.BackColor;
			System.Drawing.Imaging.ImageAttributes atts=new System.Drawing.Imaging.ImageAttributes();
			atts.SetRemapTable(cmap);
			Graphics g=Graphics.FromImage(ret);
			g.DrawImage(this.facebmp,
				new Rectangle(0,0,this.facebmp.Width,this.facebmp.Height),
				0,0,this.facebmp.Width,this.facebmp.Height,GraphicsUnit.Pixel,atts);
			g.Dispose();

			this.facebmp=ret;
		}

		private void btnSetCol_Click(object sender, System.EventArgs e)
		{
			DialogResult ret=this.colDialog.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			// The new colour only takes effect at the next btnTrans_Click, or at the next load
			// while chkAutoTrans is on.
			this.pbTrans.BackColor=this.colDialog.Color;
		}

		/// <summary>
		/// The sizes are truncated from the frame size. For example, 150% on 48x64 gives 72x96.
		/// </summary>
		private void nUDRatio_ValueChanged(object sender, System.EventArgs e)
		{
			// Each assignment raises nUDWH_ValueChanged, so the selection is resized once for the
			// width and again for the height.
			this.nUDWidth.Value=this.GW*this.nUDRatio.Value/100;
			this.nUDHeight.Value=this.GH*this.nUDRatio.Value/100;
		}

		/// <summary>
		/// The new size is centred on the old top-left plus half the new size, not on the old
		/// centre.
		/// </summary>
		private void nUDWH_ValueChanged(object sender, System.EventArgs e)
		{
			this.selw=(int)this.nUDWidth.Value;
			this.selh=(int)this.nUDHeight.Value;
			SelectAt(this.selRec.Left+selw/2,this.selRec.Top+selh/2);
		}

		private void btnPosAdd_Click(object sender, System.EventArgs e)
		{
			// Adds the current text, label included. The same entry can be added more than once.
			this.cboPos.Items.Add(this.cboPos.Text);
		}

		private void btnPosDel_Click(object sender, System.EventArgs e)
		{
			// With no item selected there is nothing to remove.
			if(this.cboPos.SelectedIndex==-1)
				return;
			this.cboPos.Items.RemoveAt(this.cboPos.SelectedIndex);
		}

		private void cboPos_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
		}

		private void cboPos_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Text that does not parse gives a whole frame at the origin.
			this.selRec=str2rec(this.cboPos.Text);
			RefreshAll();
		}
		/// <summary>
		/// The format is left_top_right_bottom, with right and bottom exclusive. For example,
		/// Rectangle(10,20,48,64) gives "10_20_58_84".
		/// </summary>
		string rec2str(Rectangle rec) {
			return rec.Left+"_"+rec.Top+"_"+rec.Right+"_"+rec.Bottom;
		}
		/// <summary>
		/// Both '_' and '-' separators are read. '/' also splits, so any label after the four
		/// numbers is ignored.
		/// </summary>
		Rectangle str2rec(string str) {
			// The presence of '_' picks the separator. For example, "10-20-58-84" is split on '-'.
			if(str.IndexOf('_')!=-1) {
				return str2rec(str,new char[2]{'/','_'});
			} else {
				return str2rec(str,new char[2]{'/','-'});
			}
		}
		Rectangle str2rec(string str,char[] sep) {
			string[] strs=str.Split(sep);
			// Fewer than four fields, or any field that isn't a number, yields a whole frame at
			// the origin.
			if(strs.Length<4) {
				return new Rectangle(0,0,this.GW,this.GH);
			}
			int l,t,r,b;
			try {
				l=int.Parse(strs[0]);
				t=int.Parse(strs[1]);
				r=int.Parse(strs[2]);
				b=int.Parse(strs[3]);
			} catch(Exception) {
				return new Rectangle(0,0,this.GW,this.GH);
			}
			// Right and bottom become width and height. For example, "10_20_58_84/smile" gives
			// Rectangle(10,20,48,64).
			return new Rectangle(l,t,r-l,b-t);
		}

		private void btnSavePos_Click(object sender, System.EventArgs e)
		{
			DialogResult ret=this.sFDPos.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			// FileMode.Create replaces an existing file. Closing the writer also closes fstr.
			FileStream fstr=new FileStream(this.sFDPos.FileName,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
			StreamWriter sw=new StreamWriter(fstr,System.Text.Encoding.GetEncoding("Shift-JIS"));
			// One entry is written per line, in Shift-JIS, and the same encoding is used when
			// loading.
			for(int i=0;i<this.cboPos.Items.Count;i++)
				sw.WriteLine(this.cboPos.Items[i].ToString());
			sw.Close();
		}

		private void btnLoadPos_Click(object sender, System.EventArgs e)
		{
			DialogResult ret=this.oFDPos.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			FileStream fstr=new FileStream(this.oFDPos.FileName,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
			StreamReader sr=new StreamReader(fstr,System.Text.Encoding.GetEncoding("Shift-JIS"));
			string str;
			// Loaded lines are appended after the existing entries, so the list is not cleared
			// first.
			while((str=sr.ReadLine())!=null)
				this.cboPos.Items.Add(str);
			sr.Close();
		}

		private void picMain_Click(object sender, System.EventArgs e)
		{
			// Click carries no position, so the cursor's screen position is converted to picMain
			// coordinates.
			Point pnt=this.picMain.PointToClient(Cursor.Position);
			this.SelectAt(pnt.X,pnt.Y);
			//isDialogKey の件があるのでこっちでやる
			this.pnlMain.Focus();
		}

		/// <summary>
		/// Arrow keys are taken here because as dialog keys they would otherwise move focus between
		/// controls. Each press nudges the selection by one pixel.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// keyData has to match exactly, so combinations such as Shift+Up go to the base
			// handler.
			switch(keyData) {
				case Keys.Up:
					this.selRec.Offset(0,-1);
					this.RefreshAll();
					return true;
				case Keys.Down:
					this.selRec.Offset(0,1);
					this.RefreshAll();
					return true;
				case Keys.Left:
					this.selRec.Offset(-1,0);
					this.RefreshAll();
					return true;
				case Keys.Right:
					this.selRec.Offset(1,0);
					this.RefreshAll();
					return true;
				default:
					return base.ProcessDialogKey (keyData);
			}
		}

		private void cboFlist_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.LoadPicture();
		}


		private void btnSVG_Click(object sender, System.EventArgs e)
		{
			// 48 wide by 64 high.
			this.GH=64;
			this.GW=48;
			this.resizePics();
			this.RefreshAll();
		}

		private void btnTSG24_Click(object sender, System.EventArgs e)
		{
			// 24 by 24.
			this.GH=24;
			this.GW=24;
			this.resizePics();
			this.RefreshAll();
		}
		/// <summary>
		/// The preview boxes show the frame at 1x and 2x. svgbmp and svgG are recreated at the new
		/// frame size.
		/// </summary>
		void resizePics() {
			this.picSmall.Width=this.GW;
			this.picSmall.Height=this.GH;
			this.picLarge.Width=this.GW*2;
			this.picLarge.Height=this.GH*2;
			this.picComposit.Width=this.GW*2;
			this.picComposit.Height=this.GH*2;
			// The current percentage carries over to the new size. For example, 100% on 24x48
			// gives 24x48.
			this.nUDWidth.Value=this.GW*this.nUDRatio.Value/100;
			this.nUDHeight.Value=this.GH*this.nUDRatio.Value/100;
			this.selw=(int)this.nUDWidth.Value;
			this.selh=(int)this.nUDHeight.Value;
			this.svgbmp=new Bitmap(GW,GH,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			this.svgG=Graphics.FromImage(this.svgbmp);
			// Repositions the selection with the new size, keeping its top-left in the same way as
			// nUDWH_ValueChanged.
			this.SelectAt(this.selRec.Left+selw/2,this.selRec.Top+selh/2);
		}

		private void btnTSG48_Click(object sender, System.EventArgs e)
		{
			// 24 wide by 48 high.
			this.GH=48;
			this.GW=24;
			this.resizePics();
			this.RefreshAll();
		}

		private void btnSaveFile_Click(object sender, System.EventArgs e)
		{
			DialogResult ret=this.sFDKoma.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			// The extension is compared in lower case, so "a.JPG" is saved as JPEG.
			FileInfo fInf=new FileInfo(this.sFDKoma.FileName);
			System.Drawing.Imaging.ImageFormat f;
			// Any extension not listed here is written as PNG data.
			switch(fInf.Extension.ToLower()) {
				case ".bmp": f=System.Drawing.Imaging.ImageFormat.Bmp; break;
				case ".gif": f=System.Drawing.Imaging.ImageFormat.Gif; break;
				case ".jpg": f=System.Drawing.Imaging.ImageFormat.Jpeg; break;
				case ".png": f=System.Drawing.Imaging.ImageFormat.Png; break;
				default: f=System.Drawing.Imaging.ImageFormat.Png; break;
			}
			// Saves only the GW by GH frame, not the whole source image.
			this.svgbmp.Save(this.sFDKoma.FileName,f);
		}

		/// <summary>
		/// This returns the first run of digits in the name. For example, "face012b3" gives 12. It
		/// returns -1 when there are no digits or the run overflows an int.
		/// </summary>
		int filename2number(string fname) {
			if(fname==null)return -1;
			// keta_head is the index of the first digit, and keta_tail is the first non-digit
			// after it.
			int keta_head=-1;
			int keta_tail=-1;
			for(int i=0;i<fname.Length;i++) {
				if(fname[i]>='0' && fname[i]<='9') {
					if(keta_head==-1)keta_head=i;
				} else {
					// Once keta_tail is set it stays set. In "face012b3", head is 4 and tail is 7,
					// and the '3' after the 'b' is ignored.
					if(keta_head!=-1 && keta_tail==-1) {
						keta_tail=i;
					}
				}
			}
			// Digits that run to the end of the name, as in "surface05", end at the string length.
			if(keta_head!=-1 && keta_tail==-1)keta_tail=fname.Length;
			if(keta_head==-1|| keta_tail==-1 || keta_head>=keta_tail)return -1;
			try {
				return int.Parse(fname.Substring(keta_head,keta_tail-keta_head));
			} catch(Exception) {
				return -1;
			}
		}

		private void btnSaveTSG_Click(object sender, System.EventArgs e) {
			// No file is written until a folder has been chosen with btnTSGDir.
			if(this.tsgdir=="") {
				MessageBox.Show(this,"保存ディレクトリを先に指定してください",
					"TSG保存エラー",
					MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			// A numbered source name saves as the bare number. For example, "surface05" becomes
			// "5.png".
			string namebase=Path.GetFileNameWithoutExtension(this.filename);
			int facenumber=filename2number(namebase);
			string realfile;
			if(facenumber==-1) {
				realfile=Path.Combine(this.tsgdir,namebase+".png");
			} else {
				realfile=Path.Combine(this.tsgdir,facenumber.ToString()+".png");
			}

			// Asks first, and does nothing unless the answer is Yes.
			if(File.Exists(realfile)) {
				DialogResult ret=MessageBox.Show(this,Path.GetFileName(realfile)+"は既に存在します。\r\n上書きしますか？","確認",
					MessageBoxButtons.YesNo,MessageBoxIcon.Information);
				if(ret!=DialogResult.Yes)
					return;
			}

			System.Drawing.Imaging.ImageFormat f=System.Drawing.Imaging.ImageFormat.Png;
			// The file is always PNG, whatever the source type.
			svgbmp.Save(realfile,f);
		}

		private void btnTSGDir_Click(object sender, System.EventArgs e)
		{
			DialogResult ret=this.fBDTSG.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			this.tsgdir=this.fBDTSG.SelectedPath;
		}

		/// <summary>
		/// Keeping focus on pnlMain, not on a button, is what lets the arrow keys reach
		/// ProcessDialogKey unchanged.
		/// </summary>
		private void pnlMain_Click(object sender, System.EventArgs e)
		{
			//ボタンを押してもここがフォーカスを持つ
			this.pnlMain.Focus();
		}

		private void cboMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Redraws the frame with the new interpolation mode.
			RefreshAll(); //表示を更新しなければ
		}

		private void lblChkUSize_Click(object sender, System.EventArgs e)
		{
			// Toggles the label between starting at picSmall's left edge at full panel width and
			// the strip to the right of picSmall. On the first click it moves from the right of
			// picSmall to cover it.
			if(this.lblChkUSize.Left==this.picSmall.Left) {
				this.lblChkUSize.Width=this.pnlControl.Width-this.picSmall.Width;
				this.lblChkUSize.Left=this.picSmall.Left+this.picSmall.Width;
			} else {
				this.lblChkUSize.Width=this.pnlControl.Width;
				this.lblChkUSize.Left=this.picSmall.Left;
			}
		}
		/// <summary>
		/// The file is selected first so that the rectangle and colour are applied to the loaded
		/// image. "backcolor" reruns the reload-and-remap through btnTrans_Click.
		/// </summary>
		public void RestorefromHint(Hashtable hint) {
			if(hint==null)return;
			if(hint.ContainsKey("filename")) {
				// The folder comes from "filepath" first, then the last folder chosen for loading,
				// then the application folder.
				string def=Application.StartupPath;
				//どこから持ってくればいいんだか
				if(hint.ContainsKey("filepath")) {
					def=(string)hint["filepath"];
				} else if(this.fBDLoad.SelectedPath!=string.Empty) {
					def=this.fBDLoad.SelectedPath;
				}
				String fname=Path.Combine(def,hint["filename"].ToString());
				// A file that is not in the list and doesn't exist leaves the current picture
				// selected.
				if(this.cboFlist.Items.Contains(fname)) {//あらかじめ列挙されていた（理想系）
					// Changing the selected item loads that file through
					// cboFlist_SelectedIndexChanged.
					this.cboFlist.SelectedItem=fname;
				} else if(File.Exists(fname)) {//とりあえず追加して選択
					this.cboFlist.Items.Add(fname);
					this.cboFlist.SelectedItem=fname;
				}

				if(hint.ContainsKey("rectangle")) {
					// The rectangle is applied only when the hint also names a file.
					this.selRec=str2rec((string)hint["rectangle"]);
					this.RefreshAll();
				}
			}
			if(hint.ContainsKey("backcolor")) {
				this.pbTrans.BackColor=str2color(hint["backcolor"].ToString());
				this.btnTrans_Click(null,null);
			}
			if(hint.ContainsKey("method")) {
				// A method name not in methodstrs leaves cboMethod unchanged.
				int num=-1;
				for(int i=0;i<this.methodstrs.Length;i++)
					if(this.methodstrs[i] == hint["method"].ToString()) {
						num=i;break;
					}
				// Setting SelectedIndex raises cboMethod_SelectedIndexChanged, which redraws.
				if(num>=0 && num<this.cboMethod.Items.Count)
					this.cboMethod.SelectedIndex=num;
			}
		}

		public void RestorefromHintPos(Hashtable hint) {
			// Unlike RestorefromHint, there is no null check, so the hint must not be null.
			if(hint.ContainsKey("rectangle")) {
				this.selRec=str2rec((string)hint["rectangle"]);
				this.RefreshAll();
			}
		}

		/// <summary>
		/// bkColor is only applied while loading, so the picture is reloaded.
		/// </summary>
		private void btnSetBkColor_Click(object sender, System.EventArgs e)
		{
			// The dialog opens on the current background colour.
			this.colDialog.Color=bkColor;
			DialogResult ret=this.colDialog.ShowDialog(this);
			if(ret!=DialogResult.OK)
				return;
			this.bkColor=colDialog.Color;
			LoadPicture();
		}

	}
}
