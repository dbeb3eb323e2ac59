/*
 * Drives the sprite editor through the Ui helpers, which reach private handlers and fields by
 * name, so renaming any of them breaks these tests. Each test gets a fresh main window, a blank 3
 * x 2 sheet and two sample images in its own temporary folder. Assertions read the editor's crop
 * bitmap, selection rectangle and boxes directly. Dispose closes the editor before the main window
 * that holds it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SVGPICMAKER.Tests
{
	public class FrmBmpTests : IDisposable
	{
		/// <summary>
		/// Built with FromArgb and compared through ToArgb, so it matches pixels read back from
		/// bitmaps.
		/// </summary>
		static readonly Color Green = Color.FromArgb(0, 128, 0);
		/// <summary>
		/// Each test instance writes its sample images and every saved output into this folder.
		/// </summary>
		readonly string dir = Ui.TempDir();
		readonly FrmMain main;
		readonly FrmBmp ed;

		/// <summary>
		/// A blank 3 x 2 sheet and its sprite editor, opened as the main window opens it, on a
		/// folder with face03.bmp (96x128 green, its bottom-right quarter red) and face12.png
		/// (48x64, left half transparent, right half blue).
		/// </summary>
		public FrmBmpTests()
		{
			Bitmap bmp = FrmMainTests.Solid(Green, 96, 128);
			// The red quarter runs from (48,64) to (95,127), which is exactly what a 48 x 64 frame
			// centred on (72,96) selects.
			using (Graphics g = Graphics.FromImage(bmp)) g.FillRectangle(Brushes.Red, 48, 64, 48, 64);
			bmp.Save(Path.Combine(dir, "face03.bmp"), ImageFormat.Bmp);
			// A 32bpp ARGB bitmap starts fully transparent, so only the blue right half is opaque.
			Bitmap png = new Bitmap(48, 64, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(png)) g.FillRectangle(Brushes.Blue, 24, 0, 24, 64);
			png.Save(Path.Combine(dir, "face12.png"), ImageFormat.Png);

			main = FrmMainTests.Start();
			// The new-sheet command asks for a size, and this answer sets 3 x 2 and presses OK.
			Ui.Answer(() => Ui.Click(main, "menuNew_Click"), FrmMainTests.Size(3, 2));
			// Opening the surface editor creates the FrmBmp that the main window keeps in its
			// frmBmp field.
			Ui.Click(main, "btnOpenSurface_Click");
			ed = Ui.Get<FrmBmp>(main, "frmBmp");
			// Loading the folder lists both images and shows the first one, face03.bmp.
			ed.LoadPictures(dir);
		}

		public void Dispose()
		{
			ed.Dispose();
			main.Dispose();
		}

		/// <summary>
		/// The combo text holds the current file's path, so tests check only its ending.
		/// </summary>
		string Files(FrmBmp e) { return Ui.Get<ComboBox>(e, "cboFlist").Text; }
		Color Crop(int x, int y) { return Ui.Get<Bitmap>(ed, "svgbmp").GetPixel(x, y); }
		Rectangle Sel() { return Ui.Get<Rectangle>(ed, "selRec"); }
		NumericUpDown Box(string name) { return Ui.Get<NumericUpDown>(ed, name); }
		/// <summary>
		/// A left-button move at image coordinates centres the selection on that point.
		/// </summary>
		void Drag(int x, int y) { Ui.Call(ed, "picMain_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
		/// <summary>
		/// Arrow keys sent this way nudge the selection by one pixel.
		/// </summary>
		void Key(Keys k) { Ui.Call(ed, "ProcessDialogKey", k); }
		/// <summary>
		/// Builds a colour-dialog answer that sets the colour and then presses OK.
		/// </summary>
		static Action<Form> PickColour(ColorDialog d, Color c) { return f => { d.Color = c; Ui.Press("OK")(f); }; }

		[Fact]
		public void LoadsBmpThenPngAndStepsThroughThemWrapping()
		{
			ComboBox list = Ui.Get<ComboBox>(ed, "cboFlist");
			Assert.Equal(new[] { "face03.bmp", "face12.png" }, list.Items.Cast<string>().Select(Path.GetFileName));
			PictureBox pic = Ui.Get<PictureBox>(ed, "picMain");
			Assert.Equal(new Size(96, 128), pic.Size);
			pic.Refresh();
			Bitmap screen = new Bitmap(96, 128);
			// Copies from the screen rather than the control image, so the window has to be shown
			// and uncovered.
			using (Graphics g = Graphics.FromImage(screen)) g.CopyFromScreen(pic.PointToScreen(Point.Empty), Point.Empty, screen.Size);
			Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(72, 96).ToArgb());
			// Prev from the first file wraps to the last, and the picture box takes that image's
			// 48 x 64 size.
			Ui.Click(ed, "btnPrev_Click");
			Assert.EndsWith("face12.png", Files(ed));
			Assert.Equal(new Size(48, 64), Ui.Get<PictureBox>(ed, "picMain").Size);
			Ui.Click(ed, "btnNext_Click");
			Assert.EndsWith("face03.bmp", Files(ed));
			// Choosing an entry in the list also loads that file.
			list.SelectedIndex = 1;
			Assert.EndsWith("face12.png", Ui.Get<string>(ed, "filename"));
		}

		[Fact]
		public void CropFollowsDragKeysBoxesSelectAllAndFrameSize()
		{
			// Automatic transparency is on by default, so the green top-left colour reads back as
			// white here.
			Assert.Equal(Color.White.ToArgb(), Crop(0, 0).ToArgb());
			Drag(72, 96);
			Assert.Equal(new Rectangle(48, 64, 48, 64), Sel());
			Assert.Equal(Color.Red.ToArgb(), Crop(0, 0).ToArgb());
			Key(Keys.Left);
			Key(Keys.Up);
			// Each arrow moves the selection one pixel. The text is left_top_right_bottom with
			// right = left + width, for example 47 + 48 = 95.
			Assert.Equal("47_63_95_127", Ui.Get<ComboBox>(ed, "cboPos").Text);
			Assert.Equal(Color.White.ToArgb(), Crop(0, 0).ToArgb());
			// The frame now starts one pixel into the green, so the red begins at (1,1).
			Assert.Equal(Color.Red.ToArgb(), Crop(1, 1).ToArgb());

			Ui.Click(ed, "btnAllSelect_Click");
			Assert.Equal(new Rectangle(0, 0, 96, 128), Sel());
			// A 96 x 128 selection in a 48 x 64 frame is twice the frame size, so the ratio box
			// shows 200.
			Assert.Equal(200, Box("nUDRatio").Value);
			// At 200% the crop is the image halved, and its last pixel falls inside the red
			// quarter.
			Assert.Equal(Color.Red.ToArgb(), Crop(47, 63).ToArgb());

			// The frame becomes 24 x 24 and the large preview shows it doubled. The ratio stays at
			// 200, so the selection becomes 48 x 48.
			Ui.Click(ed, "btnTSG24_Click");
			Assert.Equal(new Size(24, 24), Ui.Get<Bitmap>(ed, "svgbmp").Size);
			Assert.Equal(new Size(48, 48), Ui.Get<PictureBox>(ed, "picLarge").Size);
			Assert.Equal(new Rectangle(0, 0, 48, 48), Sel());
			Ui.Click(ed, "btnSVG_Click");
			// Going back to the SVG frame at 200% gives 96 x 128 again.
			Assert.Equal(new Rectangle(0, 0, 96, 128), Sel());
		}

		[Fact]
		public void RatioBoxesScaleTheFrameAndUnevenSizesMarkTheRatio()
		{
			Box("nUDRatio").Value = 150;
			// 150% of the 48 x 64 frame gives 72 x 96.
			Assert.Equal(new Rectangle(0, 0, 72, 96), Sel());
			Box("nUDHeight").Value = 100;
			// Width 72 and height 100 no longer share one ratio, so the box keeps 150 and turns
			// MistyRose to flag it.
			Assert.Equal(new Rectangle(0, 0, 72, 100), Sel());
			Assert.Equal(Color.MistyRose, Box("nUDRatio").BackColor);
			Assert.Equal(150, Box("nUDRatio").Value);
			Box("nUDHeight").Value = 96;
			// Height 96 is 150% of 64 again, which matches the width, so the mark clears.
			Assert.Equal(SystemColors.Window, Box("nUDRatio").BackColor);
			Box("nUDRatio").Value = 50;
			Assert.Equal(new Rectangle(0, 0, 24, 32), Sel());
		}

		[Fact]
		public void ColourKeyRemapsTheTopLeftColourAndBackColourFillsTransparency()
		{
			ColorDialog dialog = Ui.Get<ColorDialog>(ed, "colDialog");
			ed.chkAutoTrans.Checked = false;
			// Reloading with Next then Prev applies the unchecked box, so the raw green now shows.
			Ui.Click(ed, "btnNext_Click");
			Ui.Click(ed, "btnPrev_Click");
			Assert.Equal(Green.ToArgb(), Crop(0, 0).ToArgb());
			// Setting the colour only changes the swatch; the transparency button then remaps the
			// top-left colour to cyan.
			Ui.Answer(() => Ui.Click(ed, "btnSetCol_Click"), PickColour(dialog, Color.Cyan));
			Assert.Equal(Color.Cyan.ToArgb(), ed.pbTrans.BackColor.ToArgb());
			Ui.Click(ed, "btnTrans_Click");
			Assert.Equal(Color.Cyan.ToArgb(), Crop(0, 0).ToArgb());

			Ui.Click(ed, "btnNext_Click");
			Ui.Answer(() => Ui.Click(ed, "btnSetBkColor_Click"), PickColour(dialog, Color.Yellow));
			// On face12.png the transparent left half takes the back colour, while the blue half
			// is unchanged.
			Assert.Equal(Color.Yellow.ToArgb(), Crop(0, 0).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), Crop(40, 0).ToArgb());
			ed.chkAutoTrans.Checked = true;
			Ui.Click(ed, "btnPrev_Click");
			Ui.Click(ed, "btnNext_Click");
			// The test ends on face12.png with automatic transparency back on, so its top-left
			// colour becomes the cyan swatch colour instead of yellow.
			Assert.Equal(Color.Cyan.ToArgb(), Crop(0, 0).ToArgb());
		}

		[Fact]
		public void PositionListAddsDeletesSavesAndLoads()
		{
			ComboBox pos = Ui.Get<ComboBox>(ed, "cboPos");
			// The first add stores the starting selection, 0_0_48_64.
			Ui.Click(ed, "btnPosAdd_Click");
			// Centring on (34,42) moves the origin to (10,10).
			Drag(34, 42);
			// A "/label" suffix typed after the rectangle text is kept with the entry.
			pos.Text += "/smile";
			Ui.Click(ed, "btnPosAdd_Click");
			Ui.Click(ed, "btnPosAdd_Click");
			pos.SelectedIndex = 2;
			// The same rectangle was added twice, and deleting index 2 leaves one copy.
			Ui.Click(ed, "btnPosDel_Click");
			string file = Path.Combine(dir, "a.pos");
			Ui.Answer(() => Ui.Click(ed, "btnSavePos_Click"), Ui.FileName(file));
			// The file holds one entry per line, in list order.
			Assert.Equal(new[] { "0_0_48_64", "10_10_58_74/smile" }, File.ReadAllLines(file));

			pos.Items.Clear();
			Ui.Answer(() => Ui.Click(ed, "btnLoadPos_Click"), Ui.FileName(file));
			Assert.Equal(2, pos.Items.Count);
			pos.SelectedIndex = 1;
			// Selecting an entry restores its rectangle and ignores the label.
			Assert.Equal(new Rectangle(10, 10, 48, 64), Sel());
			Drag(30, 40);
			// Dragging rewrites the selected entry: (30,40) minus half of 48 x 64 gives origin
			// 6_8, and the label stays.
			Assert.Equal("6_8_54_72/smile", pos.Text);
		}

		[Fact]
		public void SetIntoCellStoresTheCropAndItsHint()
		{
			// With chkNext checked, the main selection advances after each cell is set.
			Ui.Get<CheckBox>(main, "chkNext").Checked = true;
			Ui.Set(main, "sel", 0);
			ed.chkAutoTrans.Checked = false;
			Ui.Click(ed, "btnNext_Click");
			Ui.Click(ed, "btnPrev_Click");
			Drag(72, 96);
			// Index 1 is stored in the hint as "Bilinear".
			ed.cboMethod.SelectedIndex = 1;
			ed.btnSetKoma.PerformClick();
			Assert.Equal(1, Ui.Get<int>(main, "sel"));
			Assert.Equal(Color.Red.ToArgb(), FrmMainTests.Cell(main, 0).ToArgb());
			Hashtable h = FrmMainTests.Hints(main).GetHintTable(0);
			// The faceno 3 matches the digits in face03.bmp.
			Assert.Equal(3, h["faceno"]);
			Assert.Equal("face03.bmp", h["filename"]);
			Assert.Equal(dir, h["filepath"]);
			Assert.Equal("48_64_96_128", h["rectangle"]);
			Assert.Equal("Bilinear", h["method"]);
			// No backcolor key is written until the transparency button has been used.
			Assert.False(h.ContainsKey("backcolor"));

			Ui.Click(ed, "btnTrans_Click");
			Drag(24, 32);
			ed.btnSetKoma.PerformClick();
			// After the transparency button, the white key colour is stored as R-G-B.
			Assert.Equal("255-255-255", FrmMainTests.Hints(main).GetHintTable(1)["backcolor"]);
			Assert.Equal(2, Ui.Get<int>(main, "sel"));
			// The crop centred on (24,32) is pure green, which is keyed to white.
			Assert.Equal(Color.White.ToArgb(), FrmMainTests.Cell(main, 1).ToArgb());
		}

		[Fact]
		public void CompareShowsTheCellUnderTheCropAtHalfAlpha()
		{
			Ui.Set(main, "sel", 0);
			Drag(72, 96);
			// Cell 0 now holds the red quarter, and the crop moves on to the green corner, which
			// reads white.
			ed.btnSetKoma.PerformClick();
			Drag(24, 32);
			Ui.Click(main, "btnSetMoto_Click");
			PictureBox comp = Ui.Get<PictureBox>(ed, "picComposit");
			Bitmap shot = new Bitmap(comp.Width, comp.Height);
			comp.DrawToBitmap(shot, new Rectangle(Point.Empty, comp.Size));
			Color c = shot.GetPixel(48, 64);
			// A white crop drawn at alpha 0.5 over a red cell averages to about (255,128,128).
			Assert.InRange(c.R, 250, 255);
			Assert.InRange(c.G, 120, 135);
			Assert.InRange(c.B, 120, 135);
		}

		[Fact]
		public void RestoreFromHintSetsFileRectangleColourAndMethod()
		{
			// The swatch colour is set directly, so it is stored with the cell's hint.
			ed.pbTrans.BackColor = Color.Cyan;
			Ui.Click(ed, "btnPrev_Click");
			Drag(24, 32);
			ed.cboMethod.SelectedIndex = 4;
			Ui.Set(main, "sel", 2);
			ed.btnSetKoma.PerformClick();

			// A new editor replaces the main window's editor, so restoring starts with nothing
			// carried over.
			FrmBmp fresh = new FrmBmp();
			fresh.frmMain = main;
			Ui.Set(main, "frmBmp", fresh);
			fresh.Show();
			Ui.Click(main, "btnRestoreEditor_Click");
			Assert.EndsWith("face12.png", Files(fresh));
			Assert.Equal(Color.Cyan.ToArgb(), fresh.pbTrans.BackColor.ToArgb());
			Assert.Equal(4, fresh.cboMethod.SelectedIndex);
			// Restoring reloads face12.png and applies the cyan key to its transparent top-left
			// corner.
			Assert.Equal(Color.Cyan.ToArgb(), Ui.Get<Bitmap>(fresh, "svgbmp").GetPixel(0, 0).ToArgb());

			Ui.Call(fresh, "picMain_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 40, 40, 0));
			// Restore position brings back the stored rectangle after the drag moved it.
			Ui.Click(main, "btnRestorePos_Click");
			Assert.Equal(new Rectangle(0, 0, 48, 64), Ui.Get<Rectangle>(fresh, "selRec"));
			FrmMainTests.Hints(main).AddHint(2, "rectangle", "10_0_50_60");
			Ui.Click(main, "btnRestorePos_Click");
			// The stored text is left_top_right_bottom, so 10_0_50_60 becomes a 40 x 60 rectangle
			// at (10,0).
			Assert.Equal(new Rectangle(10, 0, 40, 60), Ui.Get<Rectangle>(fresh, "selRec"));
			Assert.Equal(new[] { 40m, 60m }, new[] { Ui.Get<NumericUpDown>(fresh, "nUDWidth").Value, Ui.Get<NumericUpDown>(fresh, "nUDHeight").Value });
			fresh.Dispose();
		}

		[Fact]
		public void AutoCreateRebuildsCellsFromTheirHints()
		{
			Ui.Set(main, "sel", 0);
			Drag(72, 96);
			ed.btnSetKoma.PerformClick();
			Ui.Click(ed, "btnNext_Click");
			Drag(24, 32);
			Ui.Set(main, "sel", 4);
			ed.btnSetKoma.PerformClick();
			string blank = Path.Combine(dir, "blank.png");
			FrmMainTests.Solid(Color.Black, 144, 128).Save(blank, ImageFormat.Png);
			// Loading a black 144 x 128 image replaces the sheet's pixels but keeps each cell's
			// hints.
			Ui.Call(main, "LoadSVG", blank);

			Ui.Click(main, "menuAutoCreate_Click");
			Assert.Equal(Color.Red.ToArgb(), FrmMainTests.Cell(main, 0).ToArgb());
			// Cell 4 starts at (48,64), and the png crop is the whole image, blue from x 24 to 47,
			// so (40,10) inside the cell is blue.
			Assert.Equal(Color.Blue.ToArgb(), Ui.Get<Bitmap>(main, "svgbmp").GetPixel(48 + 40, 64 + 10).ToArgb());
			// Cells with no hint keep the loaded black.
			Assert.Equal(Color.Black.ToArgb(), FrmMainTests.Cell(main, 1).ToArgb());
		}

		[Fact]
		public void SavesTheCropAloneAndIntoTheTsgFolderAskingBeforeOverwriting()
		{
			string jpg = Path.Combine(dir, "crop.jpg");
			Ui.Answer(() => Ui.Click(ed, "btnSaveFile_Click"), Ui.FileName(jpg));
			// The first two bytes are the JPEG start marker, so the extension picks the format.
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg).Take(2));

			// Before a folder is chosen, saving into it raises a box that is closed with OK.
			Ui.Answer(() => Ui.Click(ed, "btnSaveTSG_Click"), Ui.Press("OK"));
			string tsg = Ui.TempDir();
			ed.fBDTSG.SelectedPath = tsg;
			Ui.Answer(() => Ui.Click(ed, "btnTSGDir_Click"), Ui.Press("OK"));
			Assert.Equal(tsg, ed.tsgdir);
			Ui.Click(ed, "btnSaveTSG_Click");
			// The saved file is named after the faceno: face03 gives 3.png.
			string saved = Path.Combine(tsg, "3.png");
			using (Bitmap b = new Bitmap(saved)) Assert.Equal(Color.White.ToArgb(), b.GetPixel(0, 0).ToArgb());

			Drag(72, 96);
			// Overwriting asks first: No keeps the white crop on disk, and Yes writes the red one.
			Ui.Answer(() => Ui.Click(ed, "btnSaveTSG_Click"), Ui.Press("No"));
			using (Bitmap b = new Bitmap(saved)) Assert.Equal(Color.White.ToArgb(), b.GetPixel(0, 0).ToArgb());
			Ui.Answer(() => Ui.Click(ed, "btnSaveTSG_Click"), Ui.Press("Yes"));
			using (Bitmap b = new Bitmap(saved)) Assert.Equal(Color.Red.ToArgb(), b.GetPixel(0, 0).ToArgb());
		}

		[Fact]
		public void CutOffGuideTogglesOnClick()
		{
			Label guide = Ui.Get<Label>(ed, "lblChkUSize");
			PictureBox small = Ui.Get<PictureBox>(ed, "picSmall");
			Ui.Click(ed, "lblChkUSize_Click");
			// Each click moves the guide between the left and right edges of the small preview.
			Assert.Equal(small.Left, guide.Left);
			Ui.Click(ed, "lblChkUSize_Click");
			Assert.Equal(small.Right, guide.Left);
			Ui.Click(ed, "lblChkUSize_Click");
			Assert.Equal(small.Left, guide.Left);
		}
	}
}
