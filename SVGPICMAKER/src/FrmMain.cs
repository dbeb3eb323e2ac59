/*
 * Runs a sprite-sheet editor window. The sheet is one bitmap cut into W x H cells, numbered left
 * to right and then top to bottom, and each cell has a hint table that moves with its pixels.
 * Clicks and arrow keys set the selected index sel, and swaps, rotations, paste, deletion and the
 * companion FrmBmp editor change cells through svgG and svghint. After each change, setPicSVGImage
 * rebuilds what is shown. svgbmp, svgG, svghint, MaxX, MaxY and MaxIndex are shared by every
 * handler, so a new sheet must reset all of them together before any index arithmetic runs. An XML
 * project ties together the picture, the hint list and the definition file, and a single snapshot
 * taken by setUndo backs the undo command.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SVGPICMAKER
{
    /// <summary>
    /// Main also lives here. The companion editor gets a reference back to this form, and
    /// menuAutoCreate drives that editor's set button, so SetKoma is the public way into the
    /// selected cell.
    /// </summary>
    public class FrmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel pnlSVG;
        private System.Windows.Forms.Panel pnlControl;
        private System.Windows.Forms.PictureBox picSVG;
        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.MenuItem mnuLoad;
        private System.Windows.Forms.MenuItem mnuSave;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.OpenFileDialog oFDMain;
        private System.Windows.Forms.MenuItem mnuFile;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The whole sheet. It stays null until a picture is loaded or a new sheet is created, and
        /// most handlers that touch pixels return early while it is null.
        /// </summary>
        private Bitmap svgbmp = null;
        /// <summary>
        /// The drawing surface for svgbmp. It is recreated every time svgbmp is replaced (load,
        /// new, resize, undo), because drawing through an old Graphics would change a bitmap that
        /// is no longer shown.
        /// </summary>
        private System.Drawing.Graphics svgG;
        /// <summary>
        /// Cell size in pixels. Index conversion, the scratch bitmaps, the copy buffer and the
        /// sheet size all derive from these two values.
        /// </summary>
        private static int W = 48;
        private static int H = 64;
        /// <summary>
        /// Whole columns and rows on the sheet, both zero before any sheet exists. index2x and
        /// index2y return 0 while MaxX is zero, but index2rec divides by it directly.
        /// </summary>
        private int MaxX =0;
        private int MaxY =0;
        /// <summary>
        /// Number of whole cells, MaxX*MaxY. Valid indices run from 0 to MaxIndex-1, and the Right
        /// key, the full-sheet rotations, numbering and auto-create all loop up to it.
        /// </summary>
        private int MaxIndex = 0;
        /// <summary>
        /// The selected cell index, or -1 for none. Nearly every cell command returns at once while
        /// it is negative.
        /// </summary>
        private int sel = -1;
        /// <summary>
        /// The current alpha of the pulsing selection frame, changed by selalphadelta on each timer
        /// tick.
        /// </summary>
        private int selalpha = 0;
        private int selalphadelta=30;
        private System.Windows.Forms.Timer tmrMain;
        private System.Windows.Forms.PictureBox picKoma;
        private System.Windows.Forms.Label lblMain;
        private System.Windows.Forms.Button btnDelHere;
        private System.Windows.Forms.Button btnOpenSurface;
        private System.Windows.Forms.Button btnSetMoto;
        private System.Windows.Forms.SaveFileDialog sFDMain;
        /// <summary>
        /// Scratch cells used only by swap. They are created once in FrmMain_Load with their
        /// Graphics objects g1 and g2.
        /// </summary>
        private Bitmap bmp1=null;
        private Bitmap bmp2=null;
        private Graphics g1=null;
        private Graphics g2=null;
        private System.Windows.Forms.MenuItem menuNew;
        private System.Windows.Forms.MenuItem menuChangeSize;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.MenuItem menuShowHint;
        private FrmBmp frmBmp;
        private System.Windows.Forms.TextBox txtHint;
        private System.Windows.Forms.Button btnRestoreEditor;
        private System.Windows.Forms.MenuItem menuSaveHint;
        private System.Windows.Forms.MenuItem menuShowAllHint;
        private System.Windows.Forms.MenuItem menuSaveAllHint;
        private System.Windows.Forms.SaveFileDialog sFDSVGHint;
        private System.Windows.Forms.SaveFileDialog sFDAllHint;
        private System.Windows.Forms.PictureBox picClip;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnPaste;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The hint table taken with the copied cell. It is null until a copy is made, and also
        /// when the copied cell had no table.
        /// </summary>
        private Hashtable cliphint;
        /// <summary>
        /// Per-index hints. Loading a hint file, clearing, resizing and undo each replace this
        /// object rather than edit it in place.
        /// </summary>
        private SVGHint svghint;
        /// <summary>
        /// The single undo snapshot of the hints. It is paired with allundobmp, and undo needs both
        /// to be non-null.
        /// </summary>
        private SVGHint allundohint;
        private System.Windows.Forms.CheckBox chkNext;
        private System.Windows.Forms.MenuItem menuLoadAllHint;
        private System.Windows.Forms.OpenFileDialog oFDAllHint;
        private System.Windows.Forms.Button btnRestorePos;
        private System.Windows.Forms.MenuItem menuShowNumber;
        /// <summary>
        /// The sheet with index and faceno text drawn over it. refreshNumbering disposes it and
        /// builds it again on every call while numbering is on.
        /// </summary>
        private Bitmap numbmp = null;
        /// <summary>
        /// Starts true to match menuShowNumber, which the designer marks as checked.
        /// </summary>
        private bool isShowNumber = true;
        private System.Windows.Forms.MenuItem menuReadSVGHint;
        private System.Windows.Forms.OpenFileDialog oFDReadSVGHint;
        private System.Windows.Forms.MenuItem menuClearHint;
        private System.Windows.Forms.MenuItem menuLoadProject;
        private System.Windows.Forms.MenuItem menuSaveProject;
        private System.Windows.Forms.MenuItem menuReplaceFaceno;
        /// <summary>
        /// The last paths used for the definition file, the hint list and the sheet picture. They
        /// become the default names in the save dialogs and are written into the project.
        /// </summary>
        private string svgdeffile;
        private string allhintfile;
        private System.Windows.Forms.SaveFileDialog sFDProject;
        private System.Windows.Forms.OpenFileDialog oFDProject;
        /// <summary>
        /// The header key/value pairs of the definition file, such as surfacefile. menuSaveSVG
        /// writes them out and menuEditSVGDef edits them.
        /// </summary>
        private Hashtable svgdefhint;
        private System.Windows.Forms.MenuItem menuRandom;
        /// <summary>
        /// The undo snapshot of the sheet pixels, paired with allundohint.
        /// </summary>
        private Bitmap allundobmp;
        /// <summary>
        /// The one-cell copy buffer. It is 32bpp without alpha and filled black at load, so pasting
        /// before any copy writes a black cell.
        /// </summary>
        private Bitmap clipbmp=null;
        /// <summary>
        /// The most recently parsed definition file, null until one is read. menuSaveSVG copies its
        /// sequential and alias sets back out.
        /// </summary>
        private SVG.SVGDef svg;
        private System.Windows.Forms.MenuItem menuSaveSVG;
        private Graphics clipG; 
        private System.Windows.Forms.SaveFileDialog sFDSVGDef;
        private System.Windows.Forms.MenuItem menuEditSVGDef;
        private System.Windows.Forms.MenuItem menuAutoCreate;
        private string svgpicfile;
        private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuSurface;
		private System.Windows.Forms.MenuItem menuDef;
		private System.Windows.Forms.MenuItem menuHint;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuLoadSVG;
        private System.Windows.Forms.MenuItem menuEditColumnL;
        private System.Windows.Forms.MenuItem menuEditColumnR;
        private System.Windows.Forms.MenuItem menuEditLineUp;
        private System.Windows.Forms.MenuItem menuEditLineDown;
        private System.Windows.Forms.MenuItem menuEditAllL;
        private System.Windows.Forms.MenuItem menuEditAllR;
        private System.Windows.Forms.MenuItem menuEditLineL;
        private System.Windows.Forms.MenuItem menuEditLineR;
        private System.Windows.Forms.Button btnEditHint;
        private System.Windows.Forms.MenuItem menuEditUndo;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuEditPaste;
        private System.Windows.Forms.MenuItem menuEditCopy;

        /// <summary>
        /// Only the controls are built here. The bitmaps, the copy buffer, the timer start and the
        /// command-line project load all wait for FrmMain_Load.
        /// </summary>
        public FrmMain()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Only the designer container is disposed here. The bitmaps and Graphics objects
                // held in fields are not part of it.
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmMain));
            this.pnlSVG = new System.Windows.Forms.Panel();
            this.picSVG = new System.Windows.Forms.PictureBox();
            this.pnlControl = new System.Windows.Forms.Panel();
            this.btnEditHint = new System.Windows.Forms.Button();
            this.chkNext = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblMain = new System.Windows.Forms.Label();
            this.picKoma = new System.Windows.Forms.PictureBox();
            this.btnDelHere = new System.Windows.Forms.Button();
            this.btnOpenSurface = new System.Windows.Forms.Button();
            this.btnSetMoto = new System.Windows.Forms.Button();
            this.txtHint = new System.Windows.Forms.TextBox();
            this.btnRestoreEditor = new System.Windows.Forms.Button();
            this.picClip = new System.Windows.Forms.PictureBox();
            this.btnCopy = new System.Windows.Forms.Button();
            this.btnPaste = new System.Windows.Forms.Button();
            this.btnRestorePos = new System.Windows.Forms.Button();
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.mnuFile = new System.Windows.Forms.MenuItem();
            this.menuNew = new System.Windows.Forms.MenuItem();
            this.menuLoadProject = new System.Windows.Forms.MenuItem();
            this.menuLoadSVG = new System.Windows.Forms.MenuItem();
            this.menuSaveProject = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.menuSurface = new System.Windows.Forms.MenuItem();
            this.mnuLoad = new System.Windows.Forms.MenuItem();
            this.mnuSave = new System.Windows.Forms.MenuItem();
            this.menuDef = new System.Windows.Forms.MenuItem();
            this.menuEditSVGDef = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuSaveSVG = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuShowHint = new System.Windows.Forms.MenuItem();
            this.menuSaveHint = new System.Windows.Forms.MenuItem();
            this.menuHint = new System.Windows.Forms.MenuItem();
            this.menuShowAllHint = new System.Windows.Forms.MenuItem();
            this.menuLoadAllHint = new System.Windows.Forms.MenuItem();
            this.menuSaveAllHint = new System.Windows.Forms.MenuItem();
            this.menuClearHint = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuReadSVGHint = new System.Windows.Forms.MenuItem();
            this.menuReplaceFaceno = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuAutoCreate = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuEditLineR = new System.Windows.Forms.MenuItem();
            this.menuEditLineL = new System.Windows.Forms.MenuItem();
            this.menuEditAllR = new System.Windows.Forms.MenuItem();
            this.menuEditAllL = new System.Windows.Forms.MenuItem();
            this.menuEditLineDown = new System.Windows.Forms.MenuItem();
            this.menuEditLineUp = new System.Windows.Forms.MenuItem();
            this.menuEditColumnR = new System.Windows.Forms.MenuItem();
            this.menuEditColumnL = new System.Windows.Forms.MenuItem();
            this.menuChangeSize = new System.Windows.Forms.MenuItem();
            this.menuShowNumber = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuRandom = new System.Windows.Forms.MenuItem();
            this.oFDMain = new System.Windows.Forms.OpenFileDialog();
            this.tmrMain = new System.Windows.Forms.Timer(this.components);
            this.sFDMain = new System.Windows.Forms.SaveFileDialog();
            this.sFDSVGHint = new System.Windows.Forms.SaveFileDialog();
            this.sFDAllHint = new System.Windows.Forms.SaveFileDialog();
            this.oFDAllHint = new System.Windows.Forms.OpenFileDialog();
            this.oFDReadSVGHint = new System.Windows.Forms.OpenFileDialog();
            this.sFDProject = new System.Windows.Forms.SaveFileDialog();
            this.oFDProject = new System.Windows.Forms.OpenFileDialog();
            this.sFDSVGDef = new System.Windows.Forms.SaveFileDialog();
            this.menuEditUndo = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuEditPaste = new System.Windows.Forms.MenuItem();
            this.menuEditCopy = new System.Windows.Forms.MenuItem();
            this.pnlSVG.SuspendLayout();
            this.pnlControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSVG
            // 
            this.pnlSVG.AutoScroll = true;
            this.pnlSVG.BackColor = System.Drawing.Color.Black;
            this.pnlSVG.Controls.Add(this.picSVG);
            this.pnlSVG.Location = new System.Drawing.Point(0, 0);
            this.pnlSVG.Name = "pnlSVG";
            this.pnlSVG.Size = new System.Drawing.Size(480, 240);
            this.pnlSVG.TabIndex = 0;
            this.pnlSVG.Click += new System.EventHandler(this.pnlSVG_Click);
            // 
            // picSVG
            // 
            this.picSVG.Location = new System.Drawing.Point(0, 0);
            this.picSVG.Name = "picSVG";
            this.picSVG.Size = new System.Drawing.Size(0, 0);
            this.picSVG.TabIndex = 0;
            this.picSVG.TabStop = false;
            this.picSVG.Paint += new System.Windows.Forms.PaintEventHandler(this.picSVG_Paint);
            this.picSVG.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSVG_MouseDown);
            // 
            // pnlControl
            // 
            this.pnlControl.Controls.Add(this.btnEditHint);
            this.pnlControl.Controls.Add(this.chkNext);
            this.pnlControl.Controls.Add(this.label1);
            this.pnlControl.Controls.Add(this.lblMain);
            this.pnlControl.Controls.Add(this.picKoma);
            this.pnlControl.Controls.Add(this.btnDelHere);
            this.pnlControl.Controls.Add(this.btnOpenSurface);
            this.pnlControl.Controls.Add(this.btnSetMoto);
            this.pnlControl.Controls.Add(this.txtHint);
            this.pnlControl.Controls.Add(this.btnRestoreEditor);
            this.pnlControl.Controls.Add(this.picClip);
            this.pnlControl.Controls.Add(this.btnCopy);
            this.pnlControl.Controls.Add(this.btnPaste);
            this.pnlControl.Controls.Add(this.btnRestorePos);
            this.pnlControl.Location = new System.Drawing.Point(0, 248);
            this.pnlControl.Name = "pnlControl";
            this.pnlControl.Size = new System.Drawing.Size(496, 152);
            this.pnlControl.TabIndex = 1;
            // 
            // btnEditHint
            // 
            this.btnEditHint.Location = new System.Drawing.Point(272, 24);
            this.btnEditHint.Name = "btnEditHint";
            this.btnEditHint.Size = new System.Drawing.Size(128, 24);
            this.btnEditHint.TabIndex = 14;
            this.btnEditHint.Text = "ヒント情報編集";
            this.btnEditHint.Click += new System.EventHandler(this.txtHint_DoubleClick);
            // 
            // chkNext
            // 
            this.chkNext.Location = new System.Drawing.Point(272, 0);
            this.chkNext.Name = "chkNext";
            this.chkNext.Size = new System.Drawing.Size(216, 24);
            this.chkNext.TabIndex = 13;
            this.chkNext.Text = "コマセット時に自動的に次のコマ選択";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(400, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "クリップボード";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // lblMain
            // 
            this.lblMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMain.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.lblMain.Location = new System.Drawing.Point(96, 0);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(176, 24);
            this.lblMain.TabIndex = 0;
            this.lblMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picKoma
            // 
            this.picKoma.BackColor = System.Drawing.Color.Black;
            this.picKoma.Location = new System.Drawing.Point(0, 0);
            this.picKoma.Name = "picKoma";
            this.picKoma.Size = new System.Drawing.Size(96, 128);
            this.picKoma.TabIndex = 2;
            this.picKoma.TabStop = false;
            this.picKoma.Paint += new System.Windows.Forms.PaintEventHandler(this.picKoma_Paint);
            // 
            // btnDelHere
            // 
            this.btnDelHere.Location = new System.Drawing.Point(0, 128);
            this.btnDelHere.Name = "btnDelHere";
            this.btnDelHere.Size = new System.Drawing.Size(96, 24);
            this.btnDelHere.TabIndex = 3;
            this.btnDelHere.Text = "このコマ削除";
            this.btnDelHere.Click += new System.EventHandler(this.btnDelHere_Click);
            // 
            // btnOpenSurface
            // 
            this.btnOpenSurface.Location = new System.Drawing.Point(400, 24);
            this.btnOpenSurface.Name = "btnOpenSurface";
            this.btnOpenSurface.Size = new System.Drawing.Size(96, 24);
            this.btnOpenSurface.TabIndex = 10;
            this.btnOpenSurface.Text = "エディタを開く";
            this.btnOpenSurface.Click += new System.EventHandler(this.btnOpenSurface_Click);
            // 
            // btnSetMoto
            // 
            this.btnSetMoto.Location = new System.Drawing.Point(400, 48);
            this.btnSetMoto.Name = "btnSetMoto";
            this.btnSetMoto.Size = new System.Drawing.Size(96, 24);
            this.btnSetMoto.TabIndex = 11;
            this.btnSetMoto.Text = "比較対象にする";
            this.btnSetMoto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSetMoto.Click += new System.EventHandler(this.btnSetMoto_Click);
            // 
            // txtHint
            // 
            this.txtHint.Location = new System.Drawing.Point(96, 24);
            this.txtHint.Multiline = true;
            this.txtHint.Name = "txtHint";
            this.txtHint.ReadOnly = true;
            this.txtHint.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtHint.Size = new System.Drawing.Size(176, 128);
            this.txtHint.TabIndex = 2;
            this.txtHint.Text = "";
            this.txtHint.WordWrap = false;
            this.txtHint.DoubleClick += new System.EventHandler(this.txtHint_DoubleClick);
            // 
            // btnRestoreEditor
            // 
            this.btnRestoreEditor.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.btnRestoreEditor.Location = new System.Drawing.Point(272, 80);
            this.btnRestoreEditor.Name = "btnRestoreEditor";
            this.btnRestoreEditor.Size = new System.Drawing.Size(128, 32);
            this.btnRestoreEditor.TabIndex = 10;
            this.btnRestoreEditor.Text = "ヒント情報にエディタの全てをあわせる";
            this.btnRestoreEditor.Click += new System.EventHandler(this.btnRestoreEditor_Click);
            // 
            // picClip
            // 
            this.picClip.BackColor = System.Drawing.Color.Black;
            this.picClip.Location = new System.Drawing.Point(400, 88);
            this.picClip.Name = "picClip";
            this.picClip.Size = new System.Drawing.Size(48, 64);
            this.picClip.TabIndex = 2;
            this.picClip.TabStop = false;
            // 
            // btnCopy
            // 
            this.btnCopy.Location = new System.Drawing.Point(448, 120);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(48, 32);
            this.btnCopy.TabIndex = 3;
            this.btnCopy.Text = "コピー";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnPaste
            // 
            this.btnPaste.Location = new System.Drawing.Point(448, 88);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(48, 32);
            this.btnPaste.TabIndex = 3;
            this.btnPaste.Text = "貼付け";
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnRestorePos
            // 
            this.btnRestorePos.Location = new System.Drawing.Point(272, 48);
            this.btnRestorePos.Name = "btnRestorePos";
            this.btnRestorePos.Size = new System.Drawing.Size(128, 32);
            this.btnRestorePos.TabIndex = 10;
            this.btnRestorePos.Text = "ヒント情報にエディタの位置をあわせる";
            this.btnRestorePos.Click += new System.EventHandler(this.btnRestorePos_Click);
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.mnuFile,
                                                                                    this.menuSurface,
                                                                                    this.menuDef,
                                                                                    this.menuHint,
                                                                                    this.menuEdit,
                                                                                    this.menuHelp});
            // 
            // mnuFile
            // 
            this.mnuFile.Index = 0;
            this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.menuNew,
                                                                                    this.menuLoadProject,
                                                                                    this.menuLoadSVG,
                                                                                    this.menuSaveProject,
                                                                                    this.mnuExit});
            this.mnuFile.Text = "ファイル(&F)";
            // 
            // menuNew
            // 
            this.menuNew.Index = 0;
            this.menuNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuNew.Text = "新規作成...(&N)";
            this.menuNew.Click += new System.EventHandler(this.menuNew_Click);
            // 
            // menuLoadProject
            // 
            this.menuLoadProject.Index = 1;
            this.menuLoadProject.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuLoadProject.Text = "プロジェクト読み込み...(&L)";
            this.menuLoadProject.Click += new System.EventHandler(this.menuLoadProject_Click);
            // 
            // menuLoadSVG
            // 
            this.menuLoadSVG.Index = 2;
            this.menuLoadSVG.Text = "既存SVG読み込み...(&D)";
            this.menuLoadSVG.Click += new System.EventHandler(this.menuLoadSVG_Click);
            // 
            // menuSaveProject
            // 
            this.menuSaveProject.Index = 3;
            this.menuSaveProject.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuSaveProject.Text = "すべて保存...(&P)";
            this.menuSaveProject.Click += new System.EventHandler(this.menuSaveProject_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 4;
            this.mnuExit.Text = "終了(&X)";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // menuSurface
            // 
            this.menuSurface.Index = 1;
            this.menuSurface.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                        this.mnuLoad,
                                                                                        this.mnuSave});
            this.menuSurface.Text = "サーフィスファイル(&S)";
            // 
            // mnuLoad
            // 
            this.mnuLoad.Index = 0;
            this.mnuLoad.Text = "サーフィスファイル読み込み...(&O)";
            this.mnuLoad.Click += new System.EventHandler(this.mnuLoad_Click);
            // 
            // mnuSave
            // 
            this.mnuSave.Index = 1;
            this.mnuSave.Text = "サーフィスファイル保存...(&S)";
            this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // menuDef
            // 
            this.menuDef.Index = 2;
            this.menuDef.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.menuEditSVGDef,
                                                                                    this.menuItem2,
                                                                                    this.menuSaveSVG,
                                                                                    this.menuItem9,
                                                                                    this.menuShowHint,
                                                                                    this.menuSaveHint});
            this.menuDef.Text = "定義ファイル(&D)";
            // 
            // menuEditSVGDef
            // 
            this.menuEditSVGDef.Index = 0;
            this.menuEditSVGDef.Text = "項目を編集...(&P)";
            this.menuEditSVGDef.Click += new System.EventHandler(this.menuEditSVGDef_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // menuSaveSVG
            // 
            this.menuSaveSVG.Index = 2;
            this.menuSaveSVG.Text = "定義ファイル保存...(&U)";
            this.menuSaveSVG.Click += new System.EventHandler(this.menuSaveSVG_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "-";
            // 
            // menuShowHint
            // 
            this.menuShowHint.Index = 4;
            this.menuShowHint.Text = "surface項目表示...(&H)";
            this.menuShowHint.Click += new System.EventHandler(this.menuShowHint_Click);
            // 
            // menuSaveHint
            // 
            this.menuSaveHint.Index = 5;
            this.menuSaveHint.Text = "surface項目のみ保存...(&S)";
            this.menuSaveHint.Click += new System.EventHandler(this.menuSaveHint_Click);
            // 
            // menuHint
            // 
            this.menuHint.Index = 3;
            this.menuHint.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuShowAllHint,
                                                                                     this.menuLoadAllHint,
                                                                                     this.menuSaveAllHint,
                                                                                     this.menuClearHint,
                                                                                     this.menuItem10,
                                                                                     this.menuReadSVGHint,
                                                                                     this.menuReplaceFaceno,
                                                                                     this.menuItem11,
                                                                                     this.menuAutoCreate});
            this.menuHint.Text = "ヒント情報(&I)";
            // 
            // menuShowAllHint
            // 
            this.menuShowAllHint.Index = 0;
            this.menuShowAllHint.Text = "ヒント情報表示...(&A)";
            this.menuShowAllHint.Click += new System.EventHandler(this.menuShowAllHint_Click);
            // 
            // menuLoadAllHint
            // 
            this.menuLoadAllHint.Index = 1;
            this.menuLoadAllHint.Text = "ヒント情報読み込み...(&L)";
            this.menuLoadAllHint.Click += new System.EventHandler(this.menuLoadAllHint_Click);
            // 
            // menuSaveAllHint
            // 
            this.menuSaveAllHint.Index = 2;
            this.menuSaveAllHint.Text = "ヒント情報保存...(&F)";
            this.menuSaveAllHint.Click += new System.EventHandler(this.menuSaveAllHint_Click);
            // 
            // menuClearHint
            // 
            this.menuClearHint.Index = 3;
            this.menuClearHint.Text = "ヒント情報全部消去(&C)";
            this.menuClearHint.Click += new System.EventHandler(this.menuClearHint_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 4;
            this.menuItem10.Text = "-";
            // 
            // menuReadSVGHint
            // 
            this.menuReadSVGHint.Index = 5;
            this.menuReadSVGHint.Text = "SVG定義ファイルをヒントとして【追加】...(&D)";
            this.menuReadSVGHint.Click += new System.EventHandler(this.menuReadSVGHint_Click);
            // 
            // menuReplaceFaceno
            // 
            this.menuReplaceFaceno.Index = 6;
            this.menuReplaceFaceno.Text = "SVG定義ファイルをヒントとして【置換】...(&E)";
            this.menuReplaceFaceno.Click += new System.EventHandler(this.menuReplaceFaceno_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 7;
            this.menuItem11.Text = "-";
            // 
            // menuAutoCreate
            // 
            this.menuAutoCreate.Index = 8;
            this.menuAutoCreate.Text = "ヒント情報から自動組み立て(&U)";
            this.menuAutoCreate.Click += new System.EventHandler(this.menuAutoCreate_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 4;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuEditCopy,
                                                                                     this.menuEditPaste,
                                                                                     this.menuEditUndo,
                                                                                     this.menuItem5,
                                                                                     this.menuChangeSize,
                                                                                     this.menuShowNumber,
                                                                                     this.menuItem4,
                                                                                     this.menuEditLineR,
                                                                                     this.menuEditLineL,
                                                                                     this.menuEditAllR,
                                                                                     this.menuEditAllL,
                                                                                     this.menuEditLineDown,
                                                                                     this.menuEditLineUp,
                                                                                     this.menuEditColumnR,
                                                                                     this.menuEditColumnL});
            this.menuEdit.Text = "編集(&E)";
            // 
            // menuEditLineR
            // 
            this.menuEditLineR.Index = 7;
            this.menuEditLineR.Text = "現在の行内で右ローテート(&R)";
            this.menuEditLineR.Click += new System.EventHandler(this.menuEditLineR_Click);
            // 
            // menuEditLineL
            // 
            this.menuEditLineL.Index = 8;
            this.menuEditLineL.Text = "現在の行内で左ローテート(&L)";
            this.menuEditLineL.Click += new System.EventHandler(this.menuEditLineL_Click);
            // 
            // menuEditAllR
            // 
            this.menuEditAllR.Index = 9;
            this.menuEditAllR.Text = "現在のコマ以上の番号を全体右ローテート(&F)";
            this.menuEditAllR.Click += new System.EventHandler(this.menuEditAllR_Click);
            // 
            // menuEditAllL
            // 
            this.menuEditAllL.Index = 10;
            this.menuEditAllL.Text = "現在のコマ以上の番号を全体左ローテート(&B)";
            this.menuEditAllL.Click += new System.EventHandler(this.menuEditAllL_Click);
            // 
            // menuEditLineDown
            // 
            this.menuEditLineDown.Index = 11;
            this.menuEditLineDown.Text = "現在のコマのある行を下にローテート(&U)";
            this.menuEditLineDown.Click += new System.EventHandler(this.menuEditLineDown_Click);
            // 
            // menuEditLineUp
            // 
            this.menuEditLineUp.Index = 12;
            this.menuEditLineUp.Text = "現在のコマのある行を上にローテート(&D)";
            this.menuEditLineUp.Click += new System.EventHandler(this.menuEditLineUp_Click);
            // 
            // menuEditColumnR
            // 
            this.menuEditColumnR.Index = 13;
            this.menuEditColumnR.Text = "現在のコマのある列を右にローテート(&W)";
            this.menuEditColumnR.Click += new System.EventHandler(this.menuEditColumnR_Click);
            // 
            // menuEditColumnL
            // 
            this.menuEditColumnL.Index = 14;
            this.menuEditColumnL.Text = "現在のコマのある列を左にローテート(&Q)";
            this.menuEditColumnL.Click += new System.EventHandler(this.menuEditColumnL_Click);
            // 
            // menuChangeSize
            // 
            this.menuChangeSize.Index = 4;
            this.menuChangeSize.Text = "全体のサイズ変更...(&S)";
            this.menuChangeSize.Click += new System.EventHandler(this.menuChangeSize_Click);
            // 
            // menuShowNumber
            // 
            this.menuShowNumber.Checked = true;
            this.menuShowNumber.Index = 5;
            this.menuShowNumber.Text = "番号表示(&N)";
            this.menuShowNumber.Click += new System.EventHandler(this.menuShowNumber_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 5;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuAbout,
                                                                                     this.menuItem3,
                                                                                     this.menuRandom});
            this.menuHelp.Text = "ヘルプ(&H)";
            // 
            // menuAbout
            // 
            this.menuAbout.Index = 0;
            this.menuAbout.Text = "このソフトについて(&A)...";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // menuRandom
            // 
            this.menuRandom.Index = 2;
            this.menuRandom.Text = "混ぜごはん(&M)";
            this.menuRandom.Click += new System.EventHandler(this.menuRandom_Click);
            // 
            // oFDMain
            // 
            this.oFDMain.AddExtension = false;
            this.oFDMain.DefaultExt = "png";
            this.oFDMain.Filter = "画像ファイル(*.bmp;*.gif;*.jpg;*.png)|*.bmp;*.gif;*.jpg;*.png";
            this.oFDMain.RestoreDirectory = true;
            this.oFDMain.Title = "SVGサーフィスファイル読み込み";
            // 
            // tmrMain
            // 
            this.tmrMain.Tick += new System.EventHandler(this.tmrMain_Tick);
            // 
            // sFDMain
            // 
            this.sFDMain.DefaultExt = "png";
            this.sFDMain.FileName = "ghost.png";
            this.sFDMain.Filter = "PNG形式(*.png)|*.png|JPG形式(*.jpg)|*.jpg|GIF形式(*.gif)|*.gif|BMP形式(*.bmp)|*bmp";
            this.sFDMain.RestoreDirectory = true;
            this.sFDMain.Title = "SVGサーフィスファイル保存";
            // 
            // sFDSVGHint
            // 
            this.sFDSVGHint.DefaultExt = "txt";
            this.sFDSVGHint.Filter = "テキストファイル(*.txt)|*.txt";
            this.sFDSVGHint.RestoreDirectory = true;
            this.sFDSVGHint.Title = "SVG定義ファイル保存";
            // 
            // sFDAllHint
            // 
            this.sFDAllHint.DefaultExt = "txt";
            this.sFDAllHint.FileName = "ghost_hint.txt";
            this.sFDAllHint.Filter = "テキストファイル(*.txt)|*.txt";
            this.sFDAllHint.RestoreDirectory = true;
            this.sFDAllHint.Title = "全ヒント情報保存";
            // 
            // oFDAllHint
            // 
            this.oFDAllHint.AddExtension = false;
            this.oFDAllHint.Filter = "テキストファイル(*.txt)|*.txt";
            this.oFDAllHint.RestoreDirectory = true;
            this.oFDAllHint.Title = "全ヒント情報読み込み";
            // 
            // oFDReadSVGHint
            // 
            this.oFDReadSVGHint.AddExtension = false;
            this.oFDReadSVGHint.Filter = "SVG定義ファイル(*.txt)|*.txt";
            this.oFDReadSVGHint.RestoreDirectory = true;
            this.oFDReadSVGHint.Title = "SVG定義ファイルをヒントとして追加";
            // 
            // sFDProject
            // 
            this.sFDProject.DefaultExt = "spf";
            this.sFDProject.Filter = "SPAMプロジェクトファイル(*.spf)|*.spf";
            this.sFDProject.RestoreDirectory = true;
            this.sFDProject.Title = "プロジェクトファイル保存";
            // 
            // oFDProject
            // 
            this.oFDProject.AddExtension = false;
            this.oFDProject.Filter = "SPAMプロジェクトファイル(*.spf)|*.spf";
            this.oFDProject.RestoreDirectory = true;
            this.oFDProject.Title = "プロジェクトファイル読み込み";
            // 
            // sFDSVGDef
            // 
            this.sFDSVGDef.DefaultExt = "txt";
            this.sFDSVGDef.FileName = "ghost.txt";
            this.sFDSVGDef.Filter = "テキストファイル(*.txt)|*.txt";
            this.sFDSVGDef.RestoreDirectory = true;
            this.sFDSVGDef.Title = "SVG定義ファイル保存";
            // 
            // menuEditUndo
            // 
            this.menuEditUndo.Index = 2;
            this.menuEditUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            this.menuEditUndo.Text = "元に戻す(&U)";
            this.menuEditUndo.Click += new System.EventHandler(this.menuEditUndo_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 6;
            this.menuItem4.Text = "-";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 3;
            this.menuItem5.Text = "-";
            // 
            // menuEditPaste
            // 
            this.menuEditPaste.Index = 1;
            this.menuEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuEditPaste.Text = "貼り付け(&V)";
            this.menuEditPaste.Click += new System.EventHandler(this.menuEditPaste_Click);
            // 
            // menuEditCopy
            // 
            this.menuEditCopy.Index = 0;
            this.menuEditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuEditCopy.Text = "コピー(&C)";
            this.menuEditCopy.Click += new System.EventHandler(this.menuEditCopy_Click);
            // 
            // FrmMain
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(496, 437);
            this.Controls.Add(this.pnlControl);
            this.Controls.Add(this.pnlSVG);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mnuMain;
            this.Name = "FrmMain";
            this.Text = "SPAM メインウィンドウ";
            this.Resize += new System.EventHandler(this.FrmMain_Resize);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FrmMain_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FrmMain_DragEnter);
            this.pnlSVG.ResumeLayout(false);
            this.pnlControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

      

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // STAThread is needed for the file dialogs and OLE drag and drop. Run blocks until the
            // main window closes.
            Application.Run(new FrmMain());
        }

        #region userFunction
        /// <summary>
        /// Project settings written as XML by menuSaveProject_Click and read back by loadProject.
        /// The file names point to the hint file, definition file and sheet image. The remaining
        /// fields mirror the companion editor's controls.
        /// </summary>
        public struct SPAMProject
        {
            /// <summary>
            /// The three paths are stored as strings exactly as the save handlers leave them.
            /// loadProject checks that each one exists before using it.
            /// </summary>
            public string SVGDefFileName;
            public string SVGPicFileName;
            public string AllHintFileName;
            /// <summary>
            /// Mirrors chkNext and the numbering menu check, and loadProject restores both.
            /// </summary>
            public bool IsNextAtSetSprite;
            public bool IsNumberDisplay;
            public string PictureLoadDir;
            /// <summary>
            /// Holds the method name from frmBmp.methodstrs rather than the combo index, and
            /// loadProject searches the list for it again.
            /// </summary>
            public string Method;
            /// <summary>
            /// Colour text produced by FrmBmp.color2str and turned back into a colour with
            /// FrmBmp.str2color.
            /// </summary>
            public string BackColor;
            public bool IsAutoTrans;
            public string TSGDir;
        }

        /// <summary>
        /// Creates the two W x H scratch cells used by swap and the one-cell internal copy buffer.
        /// A path given on the command line, for example from Explorer or Send To, is opened as a
        /// project.
        /// </summary>
        private void FrmMain_Load(object sender, System.EventArgs e)
        {
            // Both scratch cells are exactly W x H, so swap copies pixels one to one.
            bmp1 = new Bitmap(W, H);
            bmp2 = new Bitmap(W, H);
            g1 = Graphics.FromImage(bmp1);
            g2 = Graphics.FromImage(bmp2);
            // This buffer has no alpha channel. It is filled black so picClip and an early paste
            // have defined pixels.
            clipbmp = new Bitmap(W, H, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            clipG = Graphics.FromImage(clipbmp);
            clipG.FillRectangle(System.Drawing.Brushes.Black,0,0,W,H);
            // Applies the first layout before the window is shown, so the panels already match the
            // client size.
            ResizeLayout();
            // The timer keeps its default interval of 100 ms, so the frame completes one pulse
            // cycle in about 1.8 seconds.
            tmrMain.Start();
            // Created before any project load, so menuSaveSVG can clone it even when no definition
            // file was ever read.
            svgdefhint = new Hashtable();
            //エクスプローラ、SendtoからのDDはここで扱う
            if(Environment.GetCommandLineArgs().Length>1)
            {
                // Element 0 is the program path, so the first real argument is element 1. It is
                // always treated as a project file, whatever its extension.
                string filename =Environment.GetCommandLineArgs()[1];
                loadProject(filename);
            }
            // Both snapshots are cleared after a possible command-line load, so that load cannot
            // be undone.
            allundohint = null;
            allundobmp = null;
        }

        /// <summary>
        /// Pins the control panel to the bottom of the client area. The sheet panel fills the space
        /// above it.
        /// </summary>
        private void ResizeLayout()
        {
            // The control panel keeps its designer height. Growing the window only widens it and
            // gives the sheet panel more height.
            pnlControl.Top = this.ClientSize.Height-pnlControl.Height;
            pnlControl.Width = this.ClientSize.Width;
            pnlSVG.Height = pnlControl.Top;
            pnlSVG.Width = this.ClientSize.Width;
        }

        /// <summary>
        /// Every resize of the form runs the same layout as startup.
        /// </summary>
        private void FrmMain_Resize(object sender, System.EventArgs e)
        {
            ResizeLayout();
        }

        private void mnuLoad_Click(object sender, System.EventArgs e)
        {
            DialogResult result = oFDMain.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            // Only the picture is replaced here. LoadSVG keeps any hints that are already loaded.
            LoadSVG(oFDMain.FileName);
        }

        /// <summary>
        /// Maps a linear frame index to its pixel rectangle on the sheet. Frames run left to right,
        /// then top to bottom. With MaxX=10, index 23 gives x=3, y=2, so the rectangle is
        /// (144,128,48,64). A negative index gives an empty rectangle.
        /// </summary>
        private Rectangle index2rec(int index)
        {
            // A negative index, such as sel being -1, draws nothing, because the empty rectangle
            // has no size.
            if(index<0)return new Rectangle(0,0,0,0);
            // The column comes from the remainder and the row from the quotient, so MaxX must be
            // non-zero when this runs.
            int x = index%MaxX;
            int y = index/MaxX;
            if(y>MaxY)return new Rectangle(0,0,0,0);
            Rectangle rec = new Rectangle(x*W,y*H,W,H);
            return rec;
        }

        /// <summary>
        /// Maps a click position to a frame index. With MaxX=10, the point (100,70) gives x=2, y=1,
        /// so the index is 12. A point in the partial cells at the right or bottom edge gives -1.
        /// </summary>
        private int point2index(Point p)
        {
            // Whole-cell integer division. For example, Y=130 with H=64 gives row 2.
            int x = p.X/W;
            int y = p.Y/H;
            // Clicks in the leftover strip of a picture whose size is not a multiple of W and H
            // fall outside the grid and select nothing.
            if(x>=MaxX || y>=MaxY)return -1;
            int index = x+y*MaxX;
            return index;
        }

        private void setPicSVGImage()
        {
            // With numbering on, the overlay is rebuilt from scratch each time, so its cost grows
            // with the number of cells. With numbering off, the picture box shows svgbmp itself.
            if(isShowNumber)
            {
                refreshNumbering();
                picSVG.Image = numbmp;
            }else
            {
                picSVG.Image = svgbmp;
            }
        }

        /// <summary>
        /// Single-level undo. Each call overwrites the previous snapshot of the sheet and the
        /// hints. It does nothing until both exist.
        /// </summary>
        private void setUndo()
        {
            // Called before each edit. A second edit before undo loses the older state.
            if(svghint!=null && svgbmp != null)
            {
                allundohint     =(SVGHint)this.svghint.Clone();
                allundobmp      = (Bitmap)this.svgbmp.Clone();
            }
        }

        private void LoadSVG(string filename)
        {
            // The file is opened with ReadWrite sharing, so a picture still open in another
            // program can be read.
            System.IO.FileInfo f = new System.IO.FileInfo(filename);
            FileStream fs =null;
            // The file is copied into memory first: the bitmap reads from its stream for as long
            // as it lives, and the file stream is closed below.
            try{fs = f.Open(System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.ReadWrite);MemoryStream ms = new MemoryStream();fs.CopyTo(ms);svgbmp = (System.Drawing.Bitmap)Image.FromStream(ms);
            }
            catch(Exception ex)
            {
                // On failure svgbmp, MaxX, MaxY and the hints stay exactly as they were.
                MessageBox.Show(this,"画像の読み込みに失敗しました\r\n"+ex.Message,"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
                if(fs!=null)fs.Close();
                return;
            }
            if(fs!=null)fs.Close();
            // Partial cells are ignored. A 500-pixel-wide image holds 10 columns of 48, and the
            // last 20 pixels never belong to any index.
            MaxX = (int)Math.Floor((double)svgbmp.Width/W);
            // For example, a 500 x 200 image gives MaxX=10 and MaxY=3, so MaxIndex is 30.
            MaxY = (int)Math.Floor((double)svgbmp.Height/H);            
            MaxIndex =MaxX*MaxY;
            // The picture box takes the full image size, including any partial cells, so the
            // scrolling panel can reach every pixel.
            picSVG.Size = svgbmp.Size;
            // GDI+ cannot create a Graphics object on an indexed pixel format, and Mono's
            // libgdiplus shows a 24bpp bitmap as black in the picture box. Such images are
            // therefore redrawn onto a 32bpp copy before svgG is made from them.
            if(svgbmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb ||
                svgbmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed ||
                svgbmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed ||
                svgbmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed ||
                svgbmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Indexed
                )
            {
                Bitmap tmp = new System.Drawing.Bitmap(svgbmp.Width,svgbmp.Height,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                Graphics g = Graphics.FromImage(tmp);
                g.DrawImage(svgbmp,0,0,svgbmp.Width,svgbmp.Height);
                g.Dispose();
                svgbmp = tmp;
            }

            // Made only after any format conversion, so it always draws on the bitmap that is
            // finally kept.
            svgG = Graphics.FromImage(svgbmp);
            // Hints that are already loaded are kept when only the picture changes.
            if(svghint ==null)
            {
                // A first load with no hints starts an empty table, so cell commands that read
                // hints have an object to use.
                svghint = new SVGHint();
            }
            // Remembered as the default name for mnuSave and as the picture path in a saved
            // project.
            svgpicfile = filename;
            setPicSVGImage();
        }

        /// <summary>
        /// Pulses the selection frame's alpha. It moves in steps of 30, is clamped to 0..255, and
        /// reverses direction at either end.
        /// </summary>
        private void tmrMain_Tick(object sender, System.EventArgs e)
        {
            // Starting from 0, the alpha climbs 30, 60 ... 240, then 270 is clamped to 255 and the
            // direction flips. It falls through 225 ... 15, and -15 is clamped to 0.
            selalpha +=  selalphadelta;
            if(selalpha<0)
            {
                selalpha = 0;
                selalphadelta=-selalphadelta;
            }
            else if(selalpha >255)
            {
                selalpha = 255;
                selalphadelta=-selalphadelta;
            }
            // Refresh repaints the whole picture box each tick, so the frame in picSVG_Paint is
            // redrawn at the new alpha.
            picSVG.Refresh();
        }

        private void picSVG_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if(sel <0)return;
            Rectangle rec = index2rec(sel);
            // The frame is pure red, with only its alpha changing. A 3-pixel pen is centred on the
            // cell border, so it spills one pixel into each neighbouring cell.
            Pen pen = new Pen(Color.FromArgb(selalpha,255,0,0),3);
            e.Graphics.DrawRectangle(pen,rec);
            pen.Dispose();
        }

        private void picSVG_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A right click exchanges the selected cell with the clicked one. sel is not changed,
            // so the selection now shows the image that was clicked.
            if(e.Button == MouseButtons.Right)
            {
                // No undo snapshot is taken for a right-click swap.
                if(sel<0)return;
                int index = point2index(new Point(e.X,e.Y));
                if(index<0)return;
                swap(sel,index);
                RefreshKoma();
                setPicSVGImage();
            }else if(e.Button == MouseButtons.Left)
            {
                // A left click only moves the selection and refreshes the label and the preview.
                // Nothing on the sheet changes.
                int index = point2index(new Point(e.X,e.Y));
                if(index<0)return;
                sel = index;
                refreshLabel();
                RefreshKoma();
            }
            // Moves keyboard focus away from the buttons and the hint box, so later arrow keys are
            // read as moves of the selection.
            this.pnlSVG.Focus();
        }

        private void refreshLabel()
        {
            // The index is padded to three digits and the column and row to two. For example, with
            // MaxX=10, sel=23 shows 023, X=03 and Y=02.
            lblMain.Text = "スプライトID:"+this.sel.ToString("000")+" X="+this.index2x(this.sel).ToString("00")+" Y="+this.index2y(this.sel).ToString("00");
        }

        /// <summary>
        /// Both cells are copied into the scratch bitmaps before either is overwritten, so neither
        /// is lost. The hints move with the pixels, so each frame's data stays with its image.
        /// </summary>
        private void swap(int index1,int index2)
        {
            // The overload with a source rectangle and GraphicsUnit.Pixel copies the cell at one
            // to one without scaling. Both reads come before either write.
            g1.DrawImage(svgbmp,new Rectangle(0,0,W,H),index2rec(index1),GraphicsUnit.Pixel);
            g2.DrawImage(svgbmp,new Rectangle(0,0,W,H),index2rec(index2),GraphicsUnit.Pixel);
            // Each cell receives the other cell's saved copy. Swapping an index with itself leaves
            // the cell unchanged.
            svgG.DrawImage(bmp1,index2rec(index2));
            svgG.DrawImage(bmp2,index2rec(index1));
            // The hint exchange uses the same two indices, so cell n's image and hint move
            // together.
            svghint.SwapHint(index1,index2);
        }

        private void picKoma_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if(sel<0)return;
            Rectangle rec = index2rec(sel);
            // The source rectangle is one pixel smaller on each axis. The image is drawn with
            // nearest-neighbour scaling, so the enlarged pixels stay sharp.
            rec.Width = rec.Width-1;
            rec.Height = rec.Height-1;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            // The 48 x 64 cell is stretched into the 96 x 128 preview, which doubles each axis.
            e.Graphics.DrawImage(svgbmp,new Rectangle(0,0,picKoma.Width,picKoma.Height),rec,GraphicsUnit.Pixel);
        }

        private void btnDelHere_Click(object sender, System.EventArgs e)
        {
            if(sel<0)return;
            // The snapshot comes before the fill, so undo brings back both the pixels and the
            // hint.
            setUndo();
            Rectangle rec = index2rec(sel);
            // White matches the background given to new and resized sheets, so a deleted cell
            // looks like one that was never filled.
            svgG.FillRectangle(Brushes.White,rec);
            // A null table removes the cell's hint, so the number overlay then shows its no-faceno
            // mark for this index.
            svghint.SetHint(sel,null);
            setPicSVGImage();
            RefreshKoma();
        }

        /// <summary>
        /// Shows the selected frame's hint with one comma-separated item per line. The leading
        /// "\r\n" added before the first item is 2 characters and is removed.
        /// </summary>
        private void RefreshKoma()
        {
            if(sel<0)return;
            StringBuilder sb = new StringBuilder();
            // The hint comes back as one comma-separated string.
            string allhint = svghint.GetHintString(sel);
            foreach(string s in allhint.Split(','))
            {
                // For "faceno=0,x=3" the builder holds "\r\nfaceno=0\r\nx=3" at this point.
                // Removing the first two characters leaves two lines.
                sb.Append("\r\n"+s);
            }
            if(sb.Length != 0)sb.Remove(0,2);
            txtHint.Text = sb.ToString();
            // Repaints the enlarged preview of the selected cell.
            picKoma.Refresh();
        }

        /// <summary>
        /// Returning true consumes the arrow keys, so they move the selection instead of the focus.
        /// Left and Right step through the linear index, so they wrap across row ends. Delete
        /// clears the frame and then still passes to the base handler.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch(keyData)
            {
                case Keys.Up:
                {
                    // Up works only outside the top row, so from index 3 with MaxX=10 nothing
                    // moves.
                    if(sel>=MaxX)
                    {
                        sel -= MaxX;
                    }
                    refreshLabel();
                    RefreshKoma();
                    return true;
                }
                case Keys.Down:
                {
                    // Down is allowed while the current row is above the last one. It moves one
                    // full row of MaxX cells.
                    if(index2y(sel)<MaxY-1)
                    {
                        sel += MaxX;
                    }
                    refreshLabel();
                    RefreshKoma();
                    return true;
                }
                case Keys.Left:
                {
                    // Left stops at index 0. From the first cell of a row it goes to the last cell
                    // of the row above, for example from 10 to 9.
                    if(sel>0)
                    {
                        sel--;
                    }
                    refreshLabel();
                    RefreshKoma();
                    return true;
                }    
                case Keys.Right:
                {
                    // Right stops at the last whole cell, MaxIndex-1. SetKoma reuses this branch
                    // to advance after a set.
                    if(sel<MaxIndex-1)
                    {
                        sel++;
                    }
                    refreshLabel();
                    RefreshKoma();
                    return true;
                }   
                case Keys.Delete:
                    // Both arguments are null, and btnDelHere_Click reads neither of them.
                    btnDelHere_Click(null,null);
                    break;
                default:
                    break;
            }
            return base.ProcessDialogKey(keyData);
        }

        private int index2x(int index)
        {
            // Guards the case where no sheet exists yet, so the label and the rotations get 0
            // instead of a division by zero.
            if(MaxX==0)return 0;
            return index%MaxX;
        }

        private int index2y(int index)
        {
            if(MaxX==0)return 0;
            return index/MaxX;
        }

        private int xy2index(int x,int y)
        {
            // There are no bounds checks, so callers must keep x below MaxX and y below MaxY. For
            // example, x=3 and y=2 with MaxX=10 give 23.
            return MaxX*y+x;
        }

        private void btnOpenSurface_Click(object sender, System.EventArgs e)
        {
            // Only one editor window is ever created. Closing or hiding it is undone here by
            // making it visible again.
            if(frmBmp == null)
            {
                frmBmp = new FrmBmp();
                // The back reference the editor uses to reach this form.
                frmBmp.frmMain = this;
                frmBmp.Show();
                // The location is set after Show, so the editor opens next to the right edge of
                // the main window.
                frmBmp.Location = new Point(this.Left+this.Size.Width,this.Top);
                frmBmp.Visible = true;
            }else if(!frmBmp.Visible)
            {
                frmBmp.Visible = true;
            }
        }

        private void btnSetMoto_Click(object sender, System.EventArgs e)
        {
            // Needs a selection and an editor window that already exists. This handler never
            // creates the editor.
            if(sel<0)return;
            if(frmBmp == null)return;
            if(!frmBmp.Visible)frmBmp.Visible = true;
            Rectangle rec= index2rec(sel);
            // The cell is copied into a new W x H bitmap at one to one, so the editor gets its own
            // image that later sheet edits do not change.
            Bitmap bmp = new Bitmap(W,H,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            Graphics g = Graphics.FromImage(bmp);
            g.DrawImage(svgbmp,new Rectangle(0,0,W,H),rec,GraphicsUnit.Pixel);
            frmBmp.SetMotoBmp(bmp);
        }

        /// <summary>
        /// Replaces the selected frame with bmp, scaled into the cell, and stores hint for it. The
        /// undo snapshot is taken before the checks. With chkNext checked, the selection then
        /// advances exactly as the Right key does.
        /// </summary>
        public void SetKoma(Bitmap bmp,Hashtable hint)
        {
            setUndo();
            if(sel<0)return;
            if(svgG == null)return;
            // The hint is stored before the pixels are drawn, both at the selected index.
            svghint.SetHint(sel,hint);
            Rectangle rec= index2rec(sel);
            // The whole source image is scaled to fit the cell, so a 96 x 128 image is halved.
            // Pixels are drawn over the existing cell, so a source with transparency lets the old
            // content show through.
            svgG.DrawImage(bmp,rec,new Rectangle(0,0,bmp.Width,bmp.Height),GraphicsUnit.Pixel);
            setPicSVGImage();
            // The call goes through the key handler, so the label and the hint box follow the new
            // selection and stop at the last cell.
            if(chkNext.Checked)this.ProcessDialogKey(Keys.Right);
            RefreshKoma();
            // Rebuilt again after the possible move, so the overlay and the preview match the
            // final selection.
            setPicSVGImage();
            
        }

        private void mnuSave_Click(object sender, System.EventArgs e)
        {
            if(svgbmp == null)return;
            // Offers the last picture path as the default name.
            if(svgpicfile!=null)sFDMain.FileName = svgpicfile;
            DialogResult result = sFDMain.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            System.IO.FileInfo fi = new System.IO.FileInfo(sFDMain.FileName);
            System.Drawing.Imaging.ImageFormat iformat;
            // The extension is compared in lowercase, so "SHEET.PNG" still maps to PNG.
            switch(fi.Extension.ToLower())
            {
                case ".bmp":
                    iformat = System.Drawing.Imaging.ImageFormat.Bmp;
                    break;
                case ".gif":
                    iformat = System.Drawing.Imaging.ImageFormat.Gif;
                    break;
                case ".jpg":
                    iformat = System.Drawing.Imaging.ImageFormat.Jpeg;
                    break;
                case ".png":
                    iformat = System.Drawing.Imaging.ImageFormat.Png;
                    break;
                // Any extension other than .bmp, .gif, .jpg or .png is written as PNG data.
                default:
                    iformat = System.Drawing.Imaging.ImageFormat.Png;
                    break;
            }
            this.svgbmp.Save(sFDMain.FileName,iformat);
            // A successful save becomes the new default path and the project's picture path.
            svgpicfile = sFDMain.FileName;
        }

        private void mnuExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void menuNew_Click(object sender, System.EventArgs e)
        {
            FrmSize f = new FrmSize();
            // The dialog opens at 10 x 2 cells, which makes a 480 x 128 sheet.
            f.nUDX.Value = 10;
            f.nUDY.Value = 2;
            DialogResult result = f.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            this.MaxX = (int)f.nUDX.Value;
            this.MaxY = (int)f.nUDY.Value;
            // The new sheet is 32bpp without alpha, the same format LoadSVG converts indexed and
            // 24bpp pictures to.
            this.svgbmp = new Bitmap(W*MaxX,H*MaxY,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            MaxIndex = MaxX*MaxY;
            svgG = Graphics.FromImage(svgbmp);
            // Every cell starts white, the same colour a deleted cell gets.
            svgG.FillRectangle(Brushes.White,0,0,svgbmp.Width,svgbmp.Height);
            // The old hints are thrown away, so a new sheet has no facenos. The undo snapshot is
            // not touched.
            svghint = new SVGHint();
			picSVG.Size = svgbmp.Size;
            setPicSVGImage();
        }

        private void menuChangeSize_Click(object sender, System.EventArgs e)
        {
            if(svgbmp == null)return;
            FrmSize f = new FrmSize();
            f.nUDX.Value = MaxX;
            // The dialog starts from the current grid size.
            f.nUDY.Value = MaxY;
            DialogResult result = f.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            // This must run before MaxX and MaxY are overwritten, because it needs both the old
            // and the new width.
            renumberHint((int)f.nUDX.Value,MaxX,(int)f.nUDY.Value,MaxY);
            this.MaxX = (int)f.nUDX.Value;
            this.MaxY = (int)f.nUDY.Value;
            // MaxIndex must follow the new grid, because the loops that run to MaxIndex would
            // otherwise visit cells that no longer exist or miss new ones.
            MaxIndex = MaxX * MaxY;
            Bitmap newsvgbmp = new Bitmap(W*MaxX,H*MaxY,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            // svgG now points at the new bitmap before the old image is drawn into it.
            svgG = Graphics.FromImage(newsvgbmp);
            svgG.FillRectangle(Brushes.White,0,0,newsvgbmp.Width,newsvgbmp.Height);
            // The old image is drawn at the top-left. Every frame keeps its column and row, which
            // matches the hint renumbering. Cells outside the new size are cut off.
            svgG.DrawImage(svgbmp,0,0,svgbmp.Width,svgbmp.Height);
            svgbmp = newsvgbmp;
			picSVG.Size = svgbmp.Size;
            // Added cells stay white, and the overlay shows them with no faceno.
            setPicSVGImage();
        }

        /// <summary>
        /// Rebuilds the hints so each one keeps its (x, y) cell under the new width. Going from
        /// width 10 to width 8, old id 12 (x=2, y=1) becomes new id 10. Hints for cells outside the
        /// new grid are dropped.
        /// </summary>
        private void renumberHint(int neww,int oldw,int newh,int oldh)
        {
            SVGHint newhint = new SVGHint();
            // Visits every cell of the new grid. Old cells outside it are never read, so their
            // hints are dropped.
            for(int x=0;x<neww;x++)
            {
                for(int y=0;y<newh;y++)
                {
                    // New index from the new width. Going from width 10 to width 12, cell (x=2,
                    // y=1) moves from 12 to 14.
                    int newid = x+neww*y;
                    int oldid;
                    if(y<oldh && x<oldw)
                    {
                        oldid = x+oldw*y;
                    }else
                    {
                        oldid = -1;
                    }
                    if(oldid !=-1)
                    {
                        newhint.SetHint(newid,svghint.GetHintTable(oldid));
                    }
                }
            }
            // Replaced in one assignment, so svghint is never half renumbered.
            svghint = newhint;
        }

        private void menuAbout_Click(object sender, System.EventArgs e)
        {
            // A modal dialog. Control returns when it closes.
            FrmAbout f = new FrmAbout();
            f.ShowDialog(this);
        }

        private void menuShowHint_Click(object sender, System.EventArgs e)
        {
            if(svghint == null)return;
            FrmText f = new FrmText();
            f.Text="SVG定義ファイルヒント";
            // Shows the hints in the definition file's surface format. The window is modeless and
            // does not update when hints change later.
            f.txtMain.Text = svghint.GetSVGHint();
            f.Show();
        }

        private void pnlSVG_Click(object sender, System.EventArgs e)
        {
            // Clicking empty panel space takes focus back from the controls, the same as a left
            // click on the sheet.
            pnlSVG.Focus();
        }

        private void btnRestoreEditor_Click(object sender, System.EventArgs e)
        {
            if(sel<0)return;
            if(frmBmp == null)return;
            if(!frmBmp.Visible)frmBmp.Visible = true;
            // Passes the selected cell's hint table to the editor so it can rebuild that cell.
            frmBmp.RestorefromHint(svghint.GetHintTable(sel));
        }

        private void menuShowAllHint_Click(object sender, System.EventArgs e)
        {
            if(svghint == null)return;
            string[] s = svghint.GetAllHint();
            // An empty hint list opens no window.
            if(s==null || s.Length==0)return;
            FrmText f = new FrmText();
            f.Text="全ヒント情報";
            f.txtMain.Lines = s;
            f.Show();
        }

        private void menuSaveHint_Click(object sender, System.EventArgs e)
        {
            if(svghint == null)return;
            DialogResult result = sFDSVGHint.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            // The file is written in Shift-JIS, the same encoding the loaders read.
            FileStream fs  = new FileStream(sFDSVGHint.FileName,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs,Encoding.GetEncoding("Shift-JIS"));
            // WriteLine ends the text with one extra line break.
            sw.WriteLine(svghint.GetSVGHint());
            // Closing the writer also closes the underlying FileStream.
            sw.Close();
        }

        private void menuSaveAllHint_Click(object sender, System.EventArgs e)
        {
            if(svghint == null)return;
            // Offers the last hint-file path as the default name.
            if(allhintfile!=null)sFDAllHint.FileName = allhintfile;
            DialogResult result = sFDAllHint.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            FileStream fs  = new FileStream(sFDAllHint.FileName,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs,Encoding.GetEncoding("Shift-JIS"));
            string[] hints = svghint.GetAllHint();
            // One entry per line, the format LoadAllHint reads back one line at a time.
            for(int i=0;i<hints.Length;i++)
            {
                sw.WriteLine(hints[i]);
            }
            sw.Close();
            // Recorded only after a confirmed save, so a cancelled dialog keeps the old path.
            allhintfile = sFDAllHint.FileName;
        }

        /// <summary>
        /// The "clipboard" is the internal clipbmp and cliphint buffer, not the system clipboard.
        /// Paste writes that buffer into the selected cell through SetKoma.
        /// </summary>
        private void btnCopy_Click(object sender, System.EventArgs e)
        {
            if(svgbmp == null)return;
            if(sel<0)return;
            // Copies exactly one cell at one to one into the buffer. The sheet itself is not
            // changed.
            clipG.DrawImage(svgbmp,new Rectangle(0,0,W,H),index2rec(sel),GraphicsUnit.Pixel);
            // picClip is 48 x 64, the same as one cell, so the buffer shows unscaled.
            picClip.Image = clipbmp;
            cliphint = svghint.GetHintTable(sel);
        }

        private void btnPaste_Click(object sender, System.EventArgs e)
        {
            // SetKoma takes its own snapshot too. Both come before the paste, so undo still
            // returns to the state before it.
            setUndo();
            SetKoma(clipbmp,cliphint);
        }

        private void menuLoadAllHint_Click(object sender, System.EventArgs e)
        {
            DialogResult result = oFDAllHint.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            LoadAllHint(oFDAllHint.FileName);
        }

        /// <summary>
        /// Each line of the file is handed to SVGHint as one entry. The loaded table replaces the
        /// current hints.
        /// </summary>
        private void LoadAllHint(string filename)
        {
            // Returns without reading the file while no hint object exists, which is the state
            // before any sheet, new sheet or definition file.
            if(svghint==null)return;
            FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
            // Read as Shift-JIS, the encoding the hint writers use.
            StreamReader sr = new StreamReader(fs,Encoding.GetEncoding("Shift-JIS"));
            string[] allhints;
            string s;
            System.Collections.ArrayList ar = new ArrayList();
            // Every line is kept as is, including empty ones, and SVGHint's constructor interprets
            // them.
            while ((s=sr.ReadLine())!=null)
            {
                ar.Add(s);
            }
            allhints = (string[])ar.ToArray(typeof(string));
            // Replaces the hint object completely, so facenos from an earlier definition read are
            // lost unless the file repeats them.
            svghint = new SVGHint(allhints);
            sr.Close();
            // Redrawn so the overlay shows the facenos from the file.
            setPicSVGImage();
            allhintfile = filename;
        }

        private void btnRestorePos_Click(object sender, System.EventArgs e)
        {
            if(sel<0)return;
            if(frmBmp == null)return;
            if(!frmBmp.Visible)frmBmp.Visible = true;
            // Like the restore-editor button, but it passes the hint through the editor's
            // position-only restore.
            frmBmp.RestorefromHintPos(svghint.GetHintTable(sel));

        }

        private void menuShowNumber_Click(object sender, System.EventArgs e)
        {
            // Flips the flag. The menu check mark and the shown image follow it below.
            if(!isShowNumber)
            {
                isShowNumber = true;
            }else
            {
                isShowNumber = false;
            }
            menuShowNumber.Checked = isShowNumber;
            setPicSVGImage();
        }

        /// <summary>
        /// Builds the overlay shown when numbering is on. Each frame gets its facenos, one per
        /// line, at the bottom right, or "×" when it has none. Its index appears at the top left.
        /// Each text is drawn in black at the nine one-pixel offsets and then in white, which gives
        /// it an outline.
        /// </summary>
        private void refreshNumbering()
        {
            if(svgbmp==null ||svghint==null)return;
            // The earlier overlay is disposed before a new one is made. The picture box gets the
            // new one right after this returns.
            if(numbmp!=null)numbmp.Dispose();
            numbmp = new Bitmap(svgbmp.Width,svgbmp.Height,System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            Rectangle rec;
            StringFormat sf=null;
            Graphics g = Graphics.FromImage(numbmp);
            // The sheet is copied first, so the text is drawn over the current pixels.
            g.DrawImage(svgbmp,0,0,svgbmp.Width,svgbmp.Height);
            // Single-bit text has no anti-aliasing, so the black outline stays crisp against the
            // white fill.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            System.Drawing.FontFamily ff = new FontFamily("MS UI Gothic");
            // The font is 12 pixels, so about five faceno lines fit in a 64-pixel cell.
            Font ft = new Font(ff,12,FontStyle.Regular,GraphicsUnit.Pixel);
            sf = new StringFormat();
            // Far on both axes puts faceno text at the bottom right of the cell rectangle.
            sf.Alignment = StringAlignment.Far;
            sf.LineAlignment = StringAlignment.Far;
            string faceno ="";
            for(int index = 0;index<MaxIndex;index++)
            {
                rec = index2rec(index);
                Hashtable hint = svghint.GetHintTable(index);
                if(hint != null && hint.ContainsKey("faceno"))
                {
                    // The joined list is split on '&'. "0&5" becomes "0" and "5" on two lines.
                    string[] facenos = hint["faceno"].ToString().Split('&');
                    for(int i=0;i<facenos.Length;i++)
                    {
                        if(i!=0){
                            faceno += "\r\n"+facenos[i];}
                        else
                        {
                            // The first element overwrites whatever text the previous cell left in
                            // faceno.
                            faceno = facenos[i];
                        }
                    }
                }else
                {
                    faceno="×";
                }
                //縁取り
                for(int x=rec.X-1;x<=rec.X+1;x++)
                {
                    for(int y=rec.Y-1;y<=rec.Y+1;y++)
                    {
                        // Drawn nine times, at every offset from -1 to +1 on both axes including
                        // the centre, so the white text drawn next has a one-pixel black edge.
                        g.DrawString(faceno,ft,Brushes.Black,new Rectangle(x,y,rec.Width,rec.Height),sf);
                    }
                }
                g.DrawString(faceno,ft,Brushes.White,rec,sf);
                for(int x=-1;x<=1;x++)
                {
                    for(int y=-1;y<=1;y++)
                    {
                        // The index text gets the same nine-offset outline at the cell's top-left
                        // corner.
                        g.DrawString(index.ToString("000"),ft,Brushes.Black,rec.Left+x,rec.Top+y);
                    }
                }
                g.DrawString(index.ToString("000"),ft,Brushes.White,rec.Left,rec.Top);
            }
            g.Dispose();
            ft.Dispose();
            ff.Dispose();
            sf.Dispose();
        }

        private void txtHint_DoubleClick(object sender, System.EventArgs e)
        {
            ShowChgHint();
        }

        /// <summary>
        /// The dialog edits a clone, so Cancel leaves the stored hint untouched. An emptied table
        /// removes the frame's hint.
        /// </summary>
        private void ShowChgHint()
        {
            if(svghint == null || sel<0)return;
            // The snapshot is taken before the dialog, so it is replaced even if the dialog is
            // cancelled.
            setUndo();
            Hashtable original = svghint.GetHintTable(sel);
            // A cell without hints opens an empty table, so new keys can be added to it.
            if(original==null)original=new Hashtable();
            FrmChgHint fch = new FrmChgHint();
            fch.hint = (Hashtable)original.Clone();
            DialogResult result = fch.ShowDialog(this);
            if(result == DialogResult.OK)
            {
                if(fch.hint.Count ==0)
                {
                    svghint.SetHint(sel,null);
                }else
                {
                    svghint.SetHint(sel,fch.hint);
                }
                // Redrawn because a changed faceno changes the overlay text.
                setPicSVGImage();
                RefreshKoma();
            }
        }

        private void menuReadSVGHint_Click(object sender, System.EventArgs e)
        {
            // Adds facenos from a definition file to the current hints and keeps the current
            // picture.
            ReadSVGDefFile(false,true);
        }

        /// <summary>
        /// Attaches each surface number in the definition file to its sprite as the "faceno" hint.
        /// Several surfaces on one sprite are joined with '&amp;', for example "0&amp;5". When
        /// isAppend is false, existing facenos are cleared first.
        /// </summary>
        private void ReadSVGDefFile(string filename,bool readpic,bool isAppend)
        {
            // The wait cursor is reset on both the failure path and the success path.
            this.Cursor = Cursors.WaitCursor;
            if(svghint==null)svghint = new SVGHint();
            svg = new SVG.SVGDef();
            // On failure the hints are left untouched, apart from being created if they were null.
            bool result = svg.ReadFromFile(filename);
            if(!result)
            {
                MessageBox.Show(this,"SVG定義ファイルの読み込みに失敗しました","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;
                return;
            }
            // A replace clears facenos before the file is read. An append keeps them and adds to
            // them.
            if(!isAppend)svghint.ClearFaceNO();
            Hashtable sets;
            // The first svg.Count entries are read. Each one pairs a sprite index with a surface
            // number.
            SVG.FaceSet[] faceset = svg.GetFaseSets();
            int count = svg.Count;
            int spriteno;
            int surfaceno;
            for(int i=0;i<count;i++)
            {
                spriteno = faceset[i].spriteno;
                surfaceno = faceset[i].surfaceno;
                sets = svghint.GetHintTable(spriteno);
                // If sprite 3 already has faceno "0" and the file maps surface 5 to it, the hint
                // becomes "0&5".
                if(sets != null && sets.ContainsKey("faceno"))
                {
                    svghint.AddHint(spriteno,"faceno",sets["faceno"].ToString()+"&"+surfaceno.ToString());
                }else
                {
                    svghint.AddHint(spriteno,"faceno",surfaceno);
                }
            }
            // The surface file name is taken as relative to the definition file's folder.
            string sufile = svg.GetProperty("surfacefile");
            // readpic is true only for an existing-SVG load, or a project load whose own picture
            // is missing.
            if(readpic && sufile!=string.Empty)
            {
                LoadSVG(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename),sufile));
            }
            // A copy of the header pairs, kept for menuSaveSVG and menuEditSVGDef.
            svgdefhint = new Hashtable(svg.GetPropertieTable());
            RefreshKoma();
            this.setPicSVGImage();
            svgdeffile = filename;
            this.Cursor = Cursors.Default;
            // The definition save dialog then defaults to the file that was just read.
            sFDSVGDef.FileName = filename;
        }

        private void ReadSVGDefFile(bool readpic ,bool isAppend)
        {
            // The open dialog is shown without an owner window.
            DialogResult result = oFDReadSVGHint.ShowDialog();
            if(result!=DialogResult.OK)return;
            ReadSVGDefFile(oFDReadSVGHint.FileName,readpic,isAppend);
        }

        private void menuClearHint_Click(object sender, System.EventArgs e)
        {
            setUndo();
            // A fresh empty object replaces all hints. The pixels are kept, and undo can bring the
            // old hints back.
            svghint = new SVGHint();
            setPicSVGImage();
        }

        private void menuLoadSVG_Click(object sender, System.EventArgs e)
        {
            if(oFDReadSVGHint.ShowDialog()!=DialogResult.OK)return;
            // Hints are reset before reading, so the definition's facenos start from nothing.
            // Passing true also loads the picture named in the file.
            svghint = new SVGHint();
            ReadSVGDefFile(oFDReadSVGHint.FileName,true,false);
        }

        private void menuReplaceFaceno_Click(object sender, System.EventArgs e)
        {
            // The same as adding, but existing facenos are cleared first.
            ReadSVGDefFile(false,false);
        }

        /// <summary>
        /// Unnamed files default to the project's base name plus "_hint.txt", ".txt" and ".png".
        /// The hint, definition and picture saves each open their own dialog before the project XML
        /// is written.
        /// </summary>
        private void menuSaveProject_Click(object sender, System.EventArgs e)
        {
            DialogResult result = sFDProject.ShowDialog();
            if(result!=DialogResult.OK)return;
            SPAMProject sp = new SPAMProject();
            string basename = System.IO.Path.GetFileNameWithoutExtension(sFDProject.FileName);
            // If the project is "ghost.spf", the defaults become "ghost_hint.txt", "ghost.txt" and
            // "ghost.png".
            if(allhintfile == null)allhintfile = basename + "_hint.txt";
            if(svgdeffile == null)svgdeffile = basename+".txt";
            if(svgpicfile == null)svgpicfile = basename+".png";
            // Each save shows its own dialog. A cancelled dialog leaves its file unwritten, while
            // the project still records the path held at that moment.
            menuSaveAllHint_Click(null,null);
            menuSaveSVG_Click(null,null);
            mnuSave_Click(null,null);

            sp.AllHintFileName = allhintfile;
            sp.SVGDefFileName  = svgdeffile ;
            sp.SVGPicFileName  = svgpicfile;
            sp.IsNextAtSetSprite = chkNext.Checked;
            sp.IsNumberDisplay = menuShowNumber.Checked;
            // The companion editor settings are saved only if that window has been created.
            // Otherwise those fields stay null or false.
            if(frmBmp != null)
            {
                sp.BackColor = FrmBmp.color2str(frmBmp.pbTrans.BackColor);
                sp.IsAutoTrans = frmBmp.chkAutoTrans.Checked;
                // The method is saved by name, looked up from the combo's selected index.
                sp.Method = frmBmp.methodstrs[frmBmp.cboMethod.SelectedIndex];
                sp.PictureLoadDir = frmBmp.fBDLoad.SelectedPath;
                sp.TSGDir = frmBmp.tsgdir;
            } 

            FileStream fs=null;
            try{
                // The struct's public fields become XML elements named after the fields.
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(SPAMProject));
                fs = System.IO.File.Open(sFDProject.FileName,System.IO.FileMode.Create,System.IO.FileAccess.ReadWrite);
                // The XML text is encoded as Shift-JIS on its way to the file.
                StreamWriter sw = new StreamWriter(fs,Encoding.GetEncoding("Shift-JIS"));
                xs.Serialize(sw,sp);
                fs.Close();
            }catch(Exception ex)
            {
                // A write error is reported, and the stream is closed if it had been opened.
                MessageBox.Show(this,"プロジェクトファイルの書き込みに失敗しました："+ex.Message,"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
                if(fs!=null)fs.Close();
            }
        }

        private void menuLoadProject_Click(object sender, System.EventArgs e)
        {
            DialogResult result = oFDProject.ShowDialog();
            if(result!=DialogResult.OK)return;
            loadProject(oFDProject.FileName);
        }

        private void loadProject(string filename)
        {
            FileStream fs = null;
            SPAMProject sp = new SPAMProject();
            try
            {
                // The file is opened with ReadWrite sharing so a project open elsewhere can still
                // be read.
                fs = new FileStream(filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(SPAMProject));
                // The serializer reads straight from the byte stream.
                sp = (SPAMProject)xs.Deserialize(fs);
                fs.Close();
            }catch(Exception e)
            {
                MessageBox.Show(this,"プロジェクトファイルの読み込みに失敗しました："+e.Message,"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
                if(fs!=null)fs.Close();
                return;
            }

            // Paths are taken exactly as stored. Each one is checked for existence before it is
            // used.
            allhintfile = sp.AllHintFileName;
            svgdeffile  = sp.SVGDefFileName ;
            svgpicfile  = sp.SVGPicFileName;
            // The project's own picture is the sheet when it exists; the definition file's
            // surfacefile entry loads the sheet only when it does not. The hint file loads last,
            // so it replaces the facenos taken from the definition.
            bool haspic = svgpicfile != null && System.IO.File.Exists(svgpicfile);
            if(svgdeffile != null && System.IO.File.Exists(svgdeffile))
            {
                // The existence check on the picture decides whether the definition's surfacefile
                // loads the sheet.
                ReadSVGDefFile(svgdeffile,!haspic,false);
            }
            if(haspic)
            {
                LoadSVG(svgpicfile);
            }
            if(allhintfile != null && System.IO.File.Exists(allhintfile))
            {
                LoadAllHint(allhintfile);
            }

            chkNext.Checked = sp.IsNextAtSetSprite;
            // Both the flag and the menu check are set. The image is redrawn at the end of the
            // load.
            menuShowNumber.Checked = isShowNumber = sp.IsNumberDisplay;
            // The companion editor is opened if needed, because the settings below are applied to
            // its controls.
            if(frmBmp == null)
            {
                // Opens the editor window so its controls exist before the settings below are
                // written to them.
                btnOpenSurface_Click(null,null);
            }
            if(sp.BackColor!=null)
            {
                frmBmp.pbTrans.BackColor = FrmBmp.str2color(sp.BackColor);
            }
            frmBmp.chkAutoTrans.Checked = sp.IsAutoTrans;
            if(sp.PictureLoadDir != null && System.IO.Directory.Exists(sp.PictureLoadDir))
            {
                // Pictures are loaded from the saved folder before that folder becomes the
                // dialog's starting path.
                frmBmp.LoadPictures(sp.PictureLoadDir);
                frmBmp.fBDLoad.SelectedPath = sp.PictureLoadDir;
            }
            if(sp.Method != null)
            {
                // Looks up the stored method name. If no name matches, the combo keeps its current
                // choice.
                for(int i=0;i<frmBmp.cboMethod.Items.Count;i++)
                {
                    if(sp.Method==frmBmp.methodstrs[i])
                    {
                        frmBmp.cboMethod.SelectedIndex = i;
                        break;
                    }
                }
            }
            if(sp.TSGDir!=null && System.IO.Directory.Exists(sp.TSGDir))
            {
                frmBmp.tsgdir = sp.TSGDir;
                frmBmp.fBDTSG.SelectedPath = sp.TSGDir;
            }
            // The overlay and the preview are refreshed last, after hints, picture and settings
            // have all been applied.
            setPicSVGImage();
            RefreshKoma();
                
        }

        private void menuRandom_Click(object sender, System.EventArgs e)
        {
            // The snapshot is taken before the confirmation, so it is replaced even when the user
            // answers No.
            setUndo();
            DialogResult result = MessageBox.Show(this,"本当に混ぜ混ぜしますか？\r\n（今なら引き返せます）","いいの？",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2);
            if(result!=DialogResult.Yes)return;
            this.Cursor = Cursors.WaitCursor;
            // A new generator is made for each use with the default seed, so each run gives a
            // different order.
            Random rnd = new Random();
            // Each index is swapped with a random index in 0..MaxIndex-1.
            for(int i=0;i<MaxIndex;i++)swap(i,rnd.Next(MaxIndex));
            setPicSVGImage();
            RefreshKoma();
            this.Cursor = Cursors.Default;
        }

        private void menuSaveSVG_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            // The fixed header line is written first, before any key.
            sb.Append("SVG3:SSTP-Viewer-Ghost for Ver.3\r\n");
            // The well-known keys are written first in a fixed order. Each one is removed from
            // this clone, so the loop below writes only the remaining keys. "version" is never
            // written.
            Hashtable svgparams = (Hashtable)svgdefhint.Clone();
            sb.Append(writeCommonSVGParams(svgparams,"sakura"));
            sb.Append(writeCommonSVGParams(svgparams,"unyu"));
            sb.Append(writeCommonSVGParams(svgparams,"user"));
            sb.Append(writeCommonSVGParams(svgparams,"craftman"));
            sb.Append(writeCommonSVGParams(svgparams,"url"));
            sb.Append(writeCommonSVGParams(svgparams,"hpname"));
            sb.Append(writeCommonSVGParams(svgparams,"surfacefile"));
            sb.Append(writeCommonSVGParams(svgparams,"update"));
            sb.Append(writeCommonSVGParams(svgparams,"sakura2"));
            sb.Append(writeCommonSVGParams(svgparams,"ghostname"));
            sb.Append(writeCommonSVGParams(svgparams,"supported"));
            sb.Append(writeCommonSVGParams(svgparams,"sakura-action"));
            sb.Append(writeCommonSVGParams(svgparams,"inform"));
            if(svgparams.ContainsKey("version"))svgparams.Remove("version");
            // The remaining keys come out in Hashtable order, which follows no fixed sequence.
            foreach(string key in svgparams.Keys)
            {
                sb.Append(key);
                sb.Append("=");
                // The value is read from svgdefhint, which holds the same pairs as the clone being
                // walked.
                sb.Append(svgdefhint[key].ToString());
                sb.Append("\r\n");
            }
            // The surface section follows a blank line and contains the per-sprite hints.
            sb.Append("\r\nsurface=\r\n");
            if(svghint != null)
            {
                sb.Append(this.svghint.GetSVGHint());
            }
            if(svg!=null)
            {
                sb.Append("\r\n");
                Hashtable seqsets = new Hashtable(svg.GetSequentialSets());
                int[] seqkeys = new int[seqsets.Count];
                seqsets.Keys.CopyTo(seqkeys,0);
                // Sequential sets are written in ascending numeric key order.
                System.Array.Sort(seqkeys);
                SVG.SequentialSet seqset;
                int[] animset;
                int j;
                for(int i=0;i<seqkeys.Length;i++)
                {
                    int key = seqkeys[i];
                    seqset = (SVG.SequentialSet)seqsets[key];
                    animset = seqset.animationset;
                    sb.Append("sequential=[");
                    sb.Append(key.ToString());
                    sb.Append("=");
                    // Key 10 with [1,-666,3] writes "sequential=[10=1>*>3]", and [1,-999,3] writes
                    // "1>>3".
                    for(j=0;j<animset.Length;j++)
                    {
                        // -666 is written as "*". -999 writes nothing, but its ">" separator is
                        // still added.
                        if(animset[j]==-666)
                        {
                            sb.Append("*");
                        }else if(animset[j]!=-999)
                        {
                            sb.Append(animset[j].ToString());
                        }
                        if(j != animset.Length-1)
                        {
                            sb.Append(">");
                        }
                    }
                    sb.Append("]\r\n");
                }
            }
            if(svg!=null)
            {
                sb.Append("\r\n");
                Hashtable aliassets =new Hashtable(svg.GetAliasSets());
                string[] aliaskeys = new string[aliassets.Count];
                aliassets.Keys.CopyTo(aliaskeys,0);
                AliasCompareator comparator = new AliasCompareator();
                // Alias keys are ordered by AliasCompareator before they are written.
                System.Array.Sort(aliaskeys,comparator);
                for(int i=0;i<aliaskeys.Length;i++)
                {
                    string key = aliaskeys[i];
                    int baseid;
                    int aliasid;
                    // Alias keys have the form "base.alias". Base 0 is written as "sakura" and any
                    // other base as "kero".
                    string[] keyparts = key.Split('.');
                    // Both parts must parse as integers, otherwise int.Parse throws and nothing is
                    // saved.
                    baseid = int.Parse(keyparts[0]);
                    aliasid = int.Parse(keyparts[1]);
                    SVG.AliasSet aliasset = (SVG.AliasSet)aliassets[key];
                    int[] alias = aliasset.aliasset;
                    sb.Append("alias=[");
                    if(baseid==0)
                    {
                        sb.Append("sakura.");
                    }else
                    {
                        sb.Append("kero.");
                    }
                    sb.Append(aliasid.ToString());
                    sb.Append("=");
                    // Key "1.3" with [4,5] writes "alias=[kero.3=4|5]".
                    for(int j=0;j<alias.Length;j++)
                    {
                        sb.Append(alias[j].ToString());
                        if(j != alias.Length-1)
                        {
                            sb.Append("|");
                        }
                    }
                    sb.Append("]\r\n");
                }
            }
            // The end marker closes the file text.
            sb.Append("\r\n/EOF\r\n");
            
            if(svgdeffile != null)sFDSVGDef.FileName = svgdeffile;
            // The text is built before the dialog, so cancelling throws it away and writes
            // nothing.
            DialogResult result = sFDSVGDef.ShowDialog(this);
            if(result!=DialogResult.OK)return;
            FileStream fs  = new FileStream(sFDSVGDef.FileName,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
            StreamWriter sw = new StreamWriter(fs,Encoding.GetEncoding("Shift-JIS"));
            sw.Write(sb.ToString());
            sw.Close();
            // Recorded only after a successful write, as the default for the next save and for the
            // project.
            svgdeffile = sFDSVGDef.FileName;
        }

        private string writeCommonSVGParams(Hashtable hints,string key)
        {
            // The key is removed from the table that was passed in, so the caller's loop over the
            // leftovers skips it. menuSaveSVG passes a clone for this reason.
            if(hints.ContainsKey(key))
            {
                string ret = key+"="+hints[key].ToString()+"\r\n";
                hints.Remove(key);
                return ret;
            }else return "";
        }

        private void menuEditSVGDef_Click(object sender, System.EventArgs e)
        {
            FrmChgHint fch = new FrmChgHint();
            if(this.svgdefhint != null && this.svgdefhint.Count!=0)
            {
                // The dialog edits a clone, so Cancel leaves svgdefhint as it was.
                fch.hint = (Hashtable)svgdefhint.Clone();
            }else
    {
                // With no header data yet, the dialog opens on a template of the common keys for
                // the user to fill in.
                fch.hint = new Hashtable();
                fch.hint["sakura"]      = "\\hの名前";
                fch.hint["unyu"]        = "\\uの名前";
                fch.hint["user"]        = "%username";
                fch.hint["craftman"]    = "お父さんの名前";
                fch.hint["url"]         = "実家";
                fch.hint["hpname"]      = "実家の名前";
                fch.hint["surfacefile"] = "SVGサーフィスファイル名";
                fch.hint["update"]      = "SVGの更新日付";
                fch.hint["ghostname"]   = "ゴーストの名前";
                fch.hint["supported"]   = "NORMAL|COMPACT|FULLSURFACE|EXPAND";
                fch.hint["sakura-action"] = "OK|NG";
                fch.hint["inform"]      = "SVGの備考";
            }

            DialogResult result = fch.ShowDialog(this);
            if(result == DialogResult.OK)
            {
                // On OK the edited table replaces the header pairs completely.
                svgdefhint = fch.hint;
            }
        }

        /// <summary>
        /// For every frame that has hints, the frame is selected, the companion editor is reset
        /// from its hint, and the result is set back into the frame. The loop assigns sel on each
        /// pass, so advancing after a set does not skip frames.
        /// </summary>
        private void menuAutoCreate_Click(object sender, System.EventArgs e)
        {
            if(this.frmBmp==null)
            {
                // The editor must exist, because both clicks below act through it.
                btnOpenSurface_Click(null,null);
            }
            for(int i=0;i<MaxIndex;i++)
            {
                // A cell with a missing or empty hint table is skipped and keeps its pixels.
                Hashtable curhint = svghint.GetHintTable(i);
                if(curhint!=null && curhint.Count != 0)
                {
                    this.sel = i;
                    // PerformClick runs the click handler immediately, so the editor is rebuilt
                    // from this cell's hint before the set.
                    btnRestoreEditor.PerformClick();
                    // The editor's set button writes into cell i, because sel was just set to i.
                    frmBmp.btnSetKoma.PerformClick();
                }
            }
        }

		private void FrmMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file lists are accepted. Any other drag keeps the None effect and is refused.
			if(e.Data.GetDataPresent(DataFormats.FileDrop,true))
			{
				e.Effect = DragDropEffects.All;
			}
		}

		private void FrmMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[] filenames = null;
			try
			{
                // A failure to read the dropped data is caught and ignored.
                filenames = (string[])e.Data.GetData(DataFormats.FileDrop,true);				
		    }catch(Exception){};
			// Only existing files with the .spf extension are opened, each as a project.
			for(int i=0;i<filenames.Length;i++)
			{
				if(filenames[i] != null && System.IO.File.Exists(filenames[i]))
				{
					// The extension is compared in lowercase, so "X.SPF" is accepted as well.
					string ext = System.IO.Path.GetExtension(filenames[i]).ToLower();
                    if(ext == ".spf")
					{
                        loadProject(filenames[i]);
					}
				}
			}			
		}

        /// <summary>
        /// Rotates the cells from the selection to the end of its row one step right. [a,b,c,d]
        /// becomes [d,a,b,c].
        /// </summary>
        private void menuEditLineR_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            // The wait cursor is restored before the early return.
            if(sel<0){this.Cursor = Cursors.Default;return;}
            int y = index2y(sel);
            // The last index of the selected cell's row.
            int sel2 = xy2index(MaxX-1,y);
            // Swaps neighbours from the row end back towards sel. With sel=6 in a row of indices
            // 0..9, the swaps are (9,8), (8,7) and (7,6), which moves cell 9 into 6.
            for(int i= sel2;i>sel;i--)
            {
                swap(i,i-1);
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Rotates the cells from the selection to the end of its row one step left. [a,b,c,d]
        /// becomes [b,c,d,a].
        /// </summary>
        private void menuEditLineL_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}
            int y = index2y(sel);
            int sel2 = xy2index(MaxX-1,y);
            // Swaps forward from sel to the row end, carrying the selected cell's content to the
            // last column.
            for(int i= sel;i<sel2;i++)
            {
                swap(i,i+1);
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Same as the row rotation, but it runs from the selection to the last index of the whole
        /// sheet.
        /// </summary>
        private void menuEditAllR_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}
            // With MaxIndex=20 and sel=5, 14 swaps carry cell 19 down to index 5.
            for(int i= MaxIndex-1;i>sel;i--)
            {
                swap(i,i-1);
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Same as the row rotation, but it runs from the selection to the last index of the whole
        /// sheet.
        /// </summary>
        private void menuEditAllL_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}
            // Carries the selected cell's content forward, one cell at a time, to index
            // MaxIndex-1.
            for(int i= sel;i<MaxIndex-1;i++)
            {
                swap(i,i+1);
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Rows from the selected row down to the bottom rotate down by one. The bottom row moves
        /// up to the selected row.
        /// </summary>
        private void menuEditLineDown_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}

            int y1 = index2y(sel);
            // Each row is swapped with the row below it, from the second-to-last row up to the
            // selected row, so the bottom row bubbles up to the selected row.
            for(int y2 = MaxY-2;y2>=y1;y2--)
            {
                if(y2>=0)
                {
                    for(int x=0;x<MaxX;x++)
                    {
                        swap(xy2index(x,y2),xy2index(x,y2+1));
                    }
                }
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Rows from the selected row down to the bottom rotate up by one. The selected row moves
        /// to the bottom.
        /// </summary>
        private void menuEditLineUp_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}

            int y1 = index2y(sel);
            // Each row is swapped with the row above it, moving down from just below the
            // selection, so the selected row sinks to the bottom.
            for(int y2 = y1+1;y2<MaxY;y2++)
            {
                if(y2<MaxY)
                {
                    for(int x=0;x<MaxX;x++)
                    {
                        swap(xy2index(x,y2),xy2index(x,y2-1));
                    }
                }
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Columns from the selected column to the right edge rotate right by one. The last column
        /// moves to the selected column.
        /// </summary>
        private void menuEditColumnR_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}

            int x1 = index2x(sel);
            // Each column is swapped with its right neighbour, from the second-to-last column back
            // to the selected one, so the last column moves into the selected column.
            for(int x2 = MaxX-2;x2>=x1;x2--)
            {
                if(x2>=0)
                {
                    for(int y=0;y<MaxY;y++)
                    {
                        swap(xy2index(x2,y),xy2index(x2+1,y));
                    }
                }
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Columns from the selected column to the right edge rotate left by one. The selected
        /// column moves to the right edge.
        /// </summary>
        private void menuEditColumnL_Click(object sender, System.EventArgs e)
        {
            setUndo();
            this.Cursor = Cursors.WaitCursor;
            if(sel<0){this.Cursor = Cursors.Default;return;}
            int x1 = index2x(sel);
            // Each column is swapped with its left neighbour, moving right, so the selected column
            // travels to the right edge.
            for(int x2 = x1+1;x2<MaxX;x2++)
            {
                if(x2<MaxX)
                {
                    for(int y=0;y<MaxY;y++)
                    {
                        swap(xy2index(x2,y),xy2index(x2-1,y));
                    }
                }
            }
            RefreshKoma();
            this.Cursor = Cursors.Default;
            setPicSVGImage();
        }

        /// <summary>
        /// Exchanges the current state with the snapshot, so pressing Ctrl+Z again redoes the
        /// change. svgG is recreated because later drawing must target the new bitmap.
        /// </summary>
        private void menuEditUndo_Click(object sender, System.EventArgs e)
        {
            if(this.allundobmp==null || allundohint == null)return;
            SVGHint tmphint;
            Bitmap tmpbmp;
            // The current state is cloned before it is overwritten, so it can become the new
            // snapshot.
            tmphint = (SVGHint)svghint.Clone();
            tmpbmp = (Bitmap)svgbmp.Clone();
            // The snapshot is cloned rather than used directly, so the stored copy stays separate
            // from the live state.
            svghint = (SVGHint)allundohint.Clone();
            svgbmp = (Bitmap)allundobmp.Clone();
            // svgG is rebuilt here, otherwise later edits would go to the discarded bitmap.
            svgG = Graphics.FromImage(svgbmp);
            allundohint = tmphint;
            allundobmp = tmpbmp;
            RefreshKoma();
            setPicSVGImage();
        }

        private void menuEditCopy_Click(object sender, System.EventArgs e)
        {
            // Ctrl+C runs the same one-cell copy as the copy button.
            btnCopy_Click(null,null);
        }

        private void menuEditPaste_Click(object sender, System.EventArgs e)
        {
            // Ctrl+V runs the same paste as the paste button, through SetKoma.
            btnPaste_Click(null,null);
        }

        #endregion
    }
}
