/*
 * Tests the main sheet window end to end: creating, loading and saving sheets, definitions, hints
 * and projects, plus the cell editing commands, all through private handlers reached by name. The
 * static helpers are shared with the sprite editor tests. Start opens the window, Sheet fills a 3
 * x 2 grid with known colours and facenos, and Cell and Faces read back one centre pixel per cell
 * and every cell's faceno. Each answer passed to Ui.Answer handles the dialogs in the order the
 * handler opens them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SVG;
using Xunit;

namespace SVGPICMAKER.Tests
{
	public class FrmMainTests : IDisposable
	{
		/// <summary>
		/// Sheet gives cell i the colour Colors[i], and Definition paints them reversed, so a moved
		/// cell can be told apart by its colour.
		/// </summary>
		internal static readonly Color[] Colors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta };
		/// <summary>
		/// Saved definition and hint text is read with this encoding so that the Japanese values
		/// compare equal.
		/// </summary>
		internal static readonly Encoding SJIS = Encoding.GetEncoding("Shift-JIS");
		readonly string dir = Ui.TempDir();
		/// <summary>
		/// Set by each test so that Dispose can close it; it stays null if a test never opens a
		/// window.
		/// </summary>
		FrmMain main;

		public void Dispose()
		{
			if (main != null) main.Dispose();
		}

		/// <summary>
		/// Shows the main window as Main does. Under the test host the first command-line
		/// argument is not a project, so the project it names fails to open with a message.
		/// </summary>
		internal static FrmMain Start()
		{
			FrmMain m = new FrmMain();
			// Showing the window raises one message box, and pressing OK lets Show return.
			Ui.Answer(() => m.Show(), Ui.Press("OK"));
			return m;
		}

		internal static Action<Form> Size(int x, int y)
		{
			// Builds an answer for FrmSize that sets both counts and presses OK.
			return f =>
			{
				((FrmSize)f).nUDX.Value = x;
				((FrmSize)f).nUDY.Value = y;
				Ui.Press("OK")(f);
			};
		}

		internal static Bitmap Solid(Color c, int w, int h)
		{
			Bitmap b = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
			return b;
		}

		/// <summary>A new 3 x 2 sheet whose cell i is Colors[i] with faceno 10+i.</summary>
		internal static FrmMain Sheet()
		{
			FrmMain m = Start();
			Ui.Answer(() => Ui.Click(m, "menuNew_Click"), Size(3, 2));
			// Each cell is a 48 x 64 block, the cell size that Cell assumes.
			for (int i = 0; i < 6; i++)
			{
				Ui.Set(m, "sel", i);
				// The faceno is stored as an int, so Faces prints 10 to 15.
				m.SetKoma(Solid(Colors[i], 48, 64), new Hashtable { { "faceno", 10 + i } });
			}
			return m;
		}

		internal static Color Cell(FrmMain m, int index)
		{
			int maxX = Ui.Get<int>(m, "MaxX");
			// Samples the centre of a cell. For example, index 4 with MaxX 3 is column 1, row 1,
			// which is pixel (72,96).
			return Ui.Get<Bitmap>(m, "svgbmp").GetPixel(index % maxX * 48 + 24, index / maxX * 64 + 32);
		}

		internal static SVGHint Hints(FrmMain m)
		{
			return Ui.Get<SVGHint>(m, "svghint");
		}

		/// <summary>The facenos of the cells in order, "-" for none.</summary>
		static string Faces(FrmMain m)
		{
			int n = Ui.Get<int>(m, "MaxIndex");
			return string.Join(" ", Enumerable.Range(0, n).Select(i =>
			{
				Hashtable h = Hints(m).GetHintTable(i);
				// A cell with no table, or with no faceno key, prints "-".
				return h == null || !h.ContainsKey("faceno") ? "-" : h["faceno"].ToString();
			}));
		}

		/// <summary>A 3 x 2 surface image, cell i coloured Colors[5-i], beside a definition that maps surfaces onto it.</summary>
		string Definition()
		{
			Bitmap sheet = new Bitmap(144, 128);
			// Reversed order: cell 0 is Colors[5] and cell 5 is Colors[0].
			using (Graphics g = Graphics.FromImage(sheet))
				for (int i = 0; i < 6; i++) g.FillRectangle(new SolidBrush(Colors[5 - i]), i % 3 * 48, i / 3 * 64, 48, 64);
			sheet.Save(Path.Combine(dir, "sheet.png"), System.Drawing.Imaging.ImageFormat.Png);
			// The surface line maps surfaces 0 and 5 to cell 0 and surface 1 to cell 4. The last
			// three lines give three alias sets.
			return SVGDefTests.WriteDef(dir, "SVG3", "sakura=さくら", "surfacefile=sheet.png", "surface=", "0:0,5:0,1:4",
				"sequential=[0=0>1>*]", "alias=[kero.0=1]", "alias=[sakura.10=0|1]", "alias=[sakura.2=5]");
		}

		static FrmText Shown(string title)
		{
			// Last picks the newest text window with this title, since earlier windows with the
			// same title may still be open.
			return Application.OpenForms.OfType<FrmText>().Last(f => f.Text == title);
		}

		[Fact]
		public void StartOpensTheWindowAndTriesTheCommandLineProject()
		{
			main = Start();
			Assert.True(main.Visible);
			Assert.Equal(6, main.Menu.MenuItems.Count);
			// The control panel reaches exactly to the bottom of the client area.
			Assert.Equal(main.ClientSize.Height, Ui.Get<Panel>(main, "pnlControl").Bottom);
		}

		[Fact]
		public void NewMakesABlankWhiteSheet()
		{
			main = Start();
			Ui.Answer(() => Ui.Click(main, "menuNew_Click"), Size(3, 2));
			Bitmap bmp = Ui.Get<Bitmap>(main, "svgbmp");
			// Three by two cells of 48 x 64 give 144 x 128.
			Assert.Equal(new Size(144, 128), bmp.Size);
			Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(143, 127).ToArgb());
			Assert.Equal(6, Ui.Get<int>(main, "MaxIndex"));
		}

		[Fact]
		public void SurfaceLoadTurnsIndexedImagesRgbAndSaveFollowsTheExtension()
		{
			main = Start();
			string gif = Path.Combine(dir, "in.gif");
			// GIF stores indexed colour, and loading turns the image into 32bpp RGB.
			Solid(Color.Blue, 100, 130).Save(gif, System.Drawing.Imaging.ImageFormat.Gif);
			Ui.Answer(() => Ui.Click(main, "mnuLoad_Click"), Ui.FileName(gif));
			Bitmap bmp = Ui.Get<Bitmap>(main, "svgbmp");
			Assert.Equal(System.Drawing.Imaging.PixelFormat.Format32bppRgb, bmp.PixelFormat);
			// 100 x 130 holds two whole cells each way (100/48 and 130/64 both round down to 2),
			// so MaxIndex is 4.
			Assert.Equal(4, Ui.Get<int>(main, "MaxIndex"));

			string jpg = Path.Combine(dir, "out.jpg");
			Ui.Answer(() => Ui.Click(main, "mnuSave_Click"), Ui.FileName(jpg));
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg).Take(2));
			Assert.Equal(jpg, Ui.Get<string>(main, "svgpicfile"));
			Ui.Answer(() => Ui.Click(main, "mnuLoad_Click"), Ui.FileName(jpg));
			Ui.Click(main, "menuShowNumber_Click");
			PictureBox pic = Ui.Get<PictureBox>(main, "picSVG");
			pic.Refresh();
			Bitmap screen = new Bitmap(1, 1);
			using (Graphics g = Graphics.FromImage(screen)) g.CopyFromScreen(pic.PointToScreen(new Point(24, 32)), Point.Empty, screen.Size);
			// With the numbers hidden, the blue shows at the first cell's centre; the range allows
			// for JPEG loss.
			Assert.InRange(screen.GetPixel(0, 0).B, 200, 255);
		}

		[Fact]
		public void LoadSvgDefinitionMapsSurfacesToCellsAndLoadsItsImage()
		{
			main = Sheet();
			// Cancelling the file dialog leaves the sheet as it was.
			Ui.Answer(() => Ui.Click(main, "menuLoadSVG_Click"), Ui.Press("Cancel"));
			Assert.Equal("10 11 12 13 14 15", Faces(main));
			string def = Definition();
			Ui.Answer(() => Ui.Click(main, "menuLoadSVG_Click"), Ui.FileName(def));
			// Loading replaces every faceno with the definition's mapping, and several surfaces in
			// one cell are joined with &.
			Assert.Equal("0&5 - - - 1 -", Faces(main));
			// The image's cell 4 is Colors[5-4], that is Colors[1].
			Assert.Equal(Colors[1].ToArgb(), Cell(main, 4).ToArgb());
			Hashtable props = Ui.Get<Hashtable>(main, "svgdefhint");
			Assert.Equal("さくら", props["sakura"]);
			Assert.Equal(3, Ui.Get<SVGDef>(main, "svg").GetAliasSets().Count);
		}

		[Fact]
		public void EditDefinitionStartsFromDefaultsAndCancelKeepsIt()
		{
			main = Start();
			Ui.Answer(() => Ui.Click(main, "menuEditSVGDef_Click"), Ui.Press("OK"));
			Hashtable props = Ui.Get<Hashtable>(main, "svgdefhint");
			// With no definition loaded, editing starts from twelve default keys.
			Assert.Equal(12, props.Count);
			Assert.Equal("OK|NG", props["sakura-action"]);

			Ui.Answer(() => Ui.Click(main, "menuEditSVGDef_Click"), f =>
			{
				Ui.Get<TextBox>(f, "txtHint").Text = "x=1";
				Ui.Press("キャンセル")(f);
			});
			// Cancel keeps the very same table object.
			Assert.Same(props, Ui.Get<Hashtable>(main, "svgdefhint"));
		}

		[Fact]
		public void SavedDefinitionReadsBackToTheSameSets()
		{
			main = Start();
			Ui.Answer(() => Ui.Click(main, "menuLoadSVG_Click"), Ui.FileName(Definition()));
			string saved = Path.Combine(Ui.TempDir(), "saved.txt");
			Ui.Answer(() => Ui.Click(main, "menuSaveSVG_Click"), Ui.FileName(saved));

			string text = File.ReadAllText(saved, SJIS);
			Assert.StartsWith("SVG3:SSTP-Viewer-Ghost for Ver.3\r\nsakura=さくら\r\nsurfacefile=sheet.png\r\n", text);
			Assert.DoesNotContain("version", text);
			// Aliases come out in numeric key order (0.2, 0.10, 1.0), the order AliasCompareator
			// gives, not the order they were read in.
			Assert.Contains("alias=[sakura.2=5]\r\nalias=[sakura.10=0|1]\r\nalias=[kero.0=1]", text);
			SVGDef back = new SVGDef();
			Assert.True(back.ReadFromFile(saved));
			// Cell 0 holds surfaces 0 and 5, and surface 1 lives in cell 4.
			Assert.Equal(new[] { 0, 5 }, back.GetSurfaceId(0));
			Assert.Equal(4, back.GetSpriteId(1));
			Assert.Equal(3, back.Count);
			Assert.Equal(new[] { 0, 1, -666 }, back.GetSequentialSets()[0].animationset);
			Assert.Equal(new[] { 0, 1 }, back.GetAliasSets()["0.10"].aliasset);
			Assert.Equal(new[] { 1 }, back.GetAliasSets()["1.0"].aliasset);
		}

		[Fact]
		public void ShowAndSaveHintGiveTheSurfaceTextAlone()
		{
			main = Sheet();
			Ui.Click(main, "menuShowHint_Click");
			// One line covers up to ten cells, so six cells fit on a single line.
			Assert.Equal("10:0,11:1,12:2,13:3,14:4,15:5\r\n", Shown("SVG定義ファイルヒント").txtMain.Text);
			string path = Path.Combine(dir, "hint.txt");
			Ui.Answer(() => Ui.Click(main, "menuSaveHint_Click"), Ui.FileName(path));
			Assert.Equal("10:0,11:1,12:2,13:3,14:4,15:5", File.ReadAllText(path, SJIS).TrimEnd());
		}

		[Fact]
		public void AllHintsShowSaveClearAndLoad()
		{
			main = Sheet();
			Hints(main).AddHint(1, "filename", "顔.png");
			Ui.Click(main, "menuShowAllHint_Click");
			// One line per cell that has hints.
			Assert.Equal(6, Shown("全ヒント情報").txtMain.Lines.Length);
			string path = Path.Combine(dir, "all.txt");
			Ui.Answer(() => Ui.Click(main, "menuSaveAllHint_Click"), Ui.FileName(path));
			Ui.Click(main, "menuClearHint_Click");
			// Clearing removes the faceno from every cell.
			Assert.Equal("- - - - - -", Faces(main));
			Ui.Answer(() => Ui.Click(main, "menuLoadAllHint_Click"), Ui.FileName(path));
			Assert.Equal("10 11 12 13 14 15", Faces(main));
			// Non-ASCII values survive the save and load.
			Assert.Equal("顔.png", Hints(main).GetHintTable(1)["filename"]);
		}

		[Fact]
		public void DefinitionAsHintsAddsOrReplacesFacenosAndKeepsTheSheet()
		{
			main = Sheet();
			string def = Definition();
			Ui.Answer(() => Ui.Click(main, "menuReadSVGHint_Click"), Ui.FileName(def));
			// Reading as hints adds the definition's facenos after the existing ones with & and
			// leaves the pixels alone.
			Assert.Equal("10&0&5 11 12 13 14&1 15", Faces(main));
			Assert.Equal(Colors[0].ToArgb(), Cell(main, 0).ToArgb());
			Ui.Answer(() => Ui.Click(main, "menuReplaceFaceno_Click"), Ui.FileName(def));
			// Replace drops the old facenos, while the pixels still come from the sheet.
			Assert.Equal("0&5 - - - 1 -", Faces(main));
			Assert.Equal(Colors[5].ToArgb(), Cell(main, 5).ToArgb());
		}

		[Fact]
		public void ProjectSaveAndOpenRestoreFilesAndSettings()
		{
			main = Start();
			Ui.Answer(() => Ui.Click(main, "menuLoadSVG_Click"), Ui.FileName(Definition()));
			Hints(main).AddHint(2, "faceno", 7);
			Ui.Click(main, "menuShowNumber_Click");
			Ui.Get<CheckBox>(main, "chkNext").Checked = true;
			Ui.Click(main, "btnOpenSurface_Click");
			FrmBmp editor = Ui.Get<FrmBmp>(main, "frmBmp");
			editor.cboMethod.SelectedIndex = 2;
			editor.pbTrans.BackColor = Color.FromArgb(1, 2, 3);
			editor.tsgdir = dir;
			editor.fBDLoad.SelectedPath = dir;

			string out2 = Ui.TempDir();
			string spf = Path.Combine(out2, "p.spf");
			// Saving asks for four paths in turn: project, hints, definition and image.
			Ui.Answer(() => Ui.Click(main, "menuSaveProject_Click"), Ui.FileName(spf),
				Ui.FileName(Path.Combine(out2, "p_hint.txt")), Ui.FileName(Path.Combine(out2, "p.txt")), Ui.FileName(Path.Combine(out2, "sheet.png")));

			// The project is opened once by a direct call and once by dropping the file on the
			// window.
			foreach (bool dropped in new[] { false, true })
			{
				FrmMain opened = Start();
				if (dropped)
				{
					DataObject data = new DataObject(DataFormats.FileDrop, new[] { spf });
					Ui.Call(opened, "FrmMain_DragDrop", null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				}
				else Ui.Call(opened, "loadProject", spf);
				Assert.Equal("0&5 - 7 - 1 -", Faces(opened));
				// The definition's image reverses the colours, so cell 3 is Colors[2].
				Assert.Equal(Colors[2].ToArgb(), Cell(opened, 3).ToArgb());
				// Numbers were toggled off before saving, and they stay off after opening.
				Assert.False(Ui.Get<bool>(opened, "isShowNumber"));
				Assert.Same(Ui.Get<Bitmap>(opened, "svgbmp"), Ui.Get<PictureBox>(opened, "picSVG").Image);
				Assert.True(Ui.Get<CheckBox>(opened, "chkNext").Checked);
				FrmBmp ed = Ui.Get<FrmBmp>(opened, "frmBmp");
				Assert.Equal(2, ed.cboMethod.SelectedIndex);
				Assert.Equal("1-2-3", FrmBmp.color2str(ed.pbTrans.BackColor));
				Assert.Equal(dir, ed.tsgdir);
				// The editor reloads from the saved folder and applies the saved 1-2-3 key to the
				// top-left colour of the first image.
				Assert.Equal("1-2-3", FrmBmp.color2str(Ui.Get<Bitmap>(ed, "facebmp").GetPixel(0, 0)));
				opened.Dispose();
			}

			main.Dispose();
			// A project saved from a sheet that was never loaded from a file still opens with its
			// pixels.
			main = Sheet();
			string q = Path.Combine(Ui.TempDir(), "q");
			Ui.Answer(() => Ui.Click(main, "menuSaveProject_Click"), Ui.FileName(q + ".spf"),
				Ui.FileName(q + "_hint.txt"), Ui.FileName(q + ".txt"), Ui.FileName(q + ".png"));
			FrmMain fromNew = Start();
			Ui.Call(fromNew, "loadProject", q + ".spf");
			Assert.Equal(Colors[4].ToArgb(), Cell(fromNew, 4).ToArgb());
			fromNew.Dispose();
		}

		[Fact]
		public void SheetEditingSelectsSwapsClearsCopiesAndPastes()
		{
			main = Sheet();
			PictureBox pic = Ui.Get<PictureBox>(main, "picSVG");
			// A left click at (60,10) falls in column 1, row 0, which is cell 1.
			Ui.Call(main, "picSVG_MouseDown", pic, new MouseEventArgs(MouseButtons.Left, 1, 60, 10, 0));
			Assert.Equal(1, Ui.Get<int>(main, "sel"));
			Ui.Call(main, "ProcessDialogKey", Keys.Down);
			Ui.Call(main, "ProcessDialogKey", Keys.Down);
			Ui.Call(main, "ProcessDialogKey", Keys.Right);
			// Down from cell 1 gives 4, and Down again stays on the last row, so Right then gives
			// 5.
			Assert.Equal(5, Ui.Get<int>(main, "sel"));
			Assert.Contains("faceno=15", Ui.Get<TextBox>(main, "txtHint").Text);

			// A right click swaps the clicked cell 0 with the selected cell 5, moving pixels and
			// hints together.
			Ui.Call(main, "picSVG_MouseDown", pic, new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0));
			Assert.Equal("15 11 12 13 14 10", Faces(main));
			Assert.Equal(Colors[0].ToArgb(), Cell(main, 5).ToArgb());

			// Delete blanks the selected cell to white.
			Ui.Call(main, "ProcessDialogKey", Keys.Delete);
			Assert.Equal(Color.White.ToArgb(), Cell(main, 5).ToArgb());
			Ui.Set(main, "sel", 1);
			Ui.Click(main, "btnCopy_Click");
			Ui.Set(main, "sel", 5);
			Ui.Click(main, "btnPaste_Click");
			Assert.Equal("15 11 12 13 14 11", Faces(main));
			Assert.Equal(Colors[1].ToArgb(), Cell(main, 5).ToArgb());
		}

		[Fact]
		public void UndoTogglesBetweenTheLastTwoStates()
		{
			main = Sheet();
			Ui.Set(main, "sel", 0);
			// The first undo restores the cell, and a second undo deletes it again, so undo flips
			// between two states.
			Ui.Click(main, "btnDelHere_Click");
			Ui.Click(main, "menuEditUndo_Click");
			Assert.Equal("10 11 12 13 14 15", Faces(main));
			Assert.Equal(Colors[0].ToArgb(), Cell(main, 0).ToArgb());
			Ui.Click(main, "menuEditUndo_Click");
			Assert.Equal("- 11 12 13 14 15", Faces(main));
			Assert.Equal(Color.White.ToArgb(), Cell(main, 0).ToArgb());
			Ui.Set(main, "sel", 1);
			Ui.Click(main, "btnDelHere_Click");
			Assert.Equal(Color.White.ToArgb(), Cell(main, 1).ToArgb());
			// Replacing facenos is not recorded for undo, so undo goes back to the state before
			// the second delete.
			Ui.Answer(() => Ui.Click(main, "menuReplaceFaceno_Click"), Ui.FileName(Definition()));
			Ui.Click(main, "menuEditUndo_Click");
			Assert.Equal("- 11 12 13 14 15", Faces(main));
		}

		[Fact]
		public void CellHintEditChangesEmptiesOrCancels()
		{
			main = Sheet();
			Ui.Set(main, "sel", 2);
			Ui.Answer(() => Ui.Click(main, "txtHint_DoubleClick"), f =>
			{
				Assert.Equal("faceno=12\r\n", Ui.Get<TextBox>(f, "txtHint").Text);
				// The dialog splits at the first '=' and drops the line without one, so "bad"
				// leaves no key.
				Ui.Get<TextBox>(f, "txtHint").Text = "faceno=3&4\r\nfilename=a=b.png\r\nbad";
				Ui.Press("OK")(f);
			});
			Hashtable h = Hints(main).GetHintTable(2);
			Assert.Equal(2, h.Count);
			Assert.Equal("a=b.png", h["filename"]);
			Assert.Equal("3&4", h["faceno"]);

			Ui.Answer(() => Ui.Get<Button>(main, "btnEditHint").PerformClick(), f =>
			{
				Ui.Get<TextBox>(f, "txtHint").Text = "";
				Ui.Press("キャンセル")(f);
			});
			// Cancel leaves the same table in place.
			Assert.Same(h, Hints(main).GetHintTable(2));
			Ui.Answer(() => Ui.Get<Button>(main, "btnEditHint").PerformClick(), f =>
			{
				Ui.Get<TextBox>(f, "txtHint").Text = "";
				Ui.Press("OK")(f);
			});
			// An empty text with OK leaves the cell with no table at all.
			Assert.Null(Hints(main).GetHintTable(2));
		}

		[Fact]
		public void ChangeSizeKeepsEachCellsColumnAndRow()
		{
			main = Sheet();
			Ui.Answer(() => Ui.Click(main, "menuChangeSize_Click"), Size(2, 3));
			// Each cell keeps its column and row: the old third column is dropped and the new
			// third row is blank.
			Assert.Equal("10 11 13 14 - -", Faces(main));
			Assert.Equal(Colors[4].ToArgb(), Cell(main, 3).ToArgb());
			Assert.Equal(Color.White.ToArgb(), Cell(main, 5).ToArgb());
			// Two cells across and three down give 96 x 192.
			Assert.Equal(new Size(96, 192), Ui.Get<Bitmap>(main, "svgbmp").Size);
		}

		[Fact]
		public void RotationsMoveCellsAndHintsTogether()
		{
			main = Sheet();
			Ui.Set(main, "sel", 1);
			// Pairs of a handler and the facenos it yields with cell 1 selected; each move is
			// undone by its opposite before the next pair.
			string[] expected = {
				"menuEditLineR_Click", "10 12 11 13 14 15",
				"menuEditLineL_Click", "10 11 12 13 14 15",
				"menuEditAllR_Click", "10 15 11 12 13 14",
				"menuEditAllL_Click", "10 11 12 13 14 15",
				"menuEditLineDown_Click", "13 14 15 10 11 12",
				"menuEditLineUp_Click", "10 11 12 13 14 15",
				"menuEditColumnR_Click", "10 12 11 13 15 14",
				"menuEditColumnL_Click", "10 11 12 13 14 15" };
			for (int i = 0; i < expected.Length; i += 2)
			{
				Ui.Click(main, expected[i]);
				Assert.Equal(expected[i + 1], Faces(main));
			}
			Ui.Click(main, "menuEditAllR_Click");
			// After AllR, cell 1 holds what used to be in cell 5.
			Assert.Equal(Colors[5].ToArgb(), Cell(main, 1).ToArgb());

			Ui.Answer(() => Ui.Click(main, "menuRandom_Click"), Ui.Press("No"));
			Assert.Equal("10 15 11 12 13 14", Faces(main));
			Ui.Answer(() => Ui.Click(main, "menuRandom_Click"), Ui.Press("Yes"));
			// Yes shuffles the cells. The sorted facenos still match, and each cell's colour moves
			// with its hint.
			Assert.Equal("10 11 12 13 14 15", string.Join(" ", Faces(main).Split(' ').OrderBy(s => s)));
			int at = Array.IndexOf(Faces(main).Split(' '), "13");
			Assert.Equal(Colors[3].ToArgb(), Cell(main, at).ToArgb());
		}

		[Fact]
		public void ShowNumbersSwitchesTheOverlay()
		{
			main = Sheet();
			PictureBox pic = Ui.Get<PictureBox>(main, "picSVG");
			// Numbers are shown by default.
			Assert.Same(Ui.Get<Bitmap>(main, "numbmp"), pic.Image);
			Ui.Click(main, "menuShowNumber_Click");
			Assert.Same(Ui.Get<Bitmap>(main, "svgbmp"), pic.Image);
			Assert.False(Ui.Get<MenuItem>(main, "menuShowNumber").Checked);
			Ui.Click(main, "menuShowNumber_Click");
			Assert.Same(Ui.Get<Bitmap>(main, "numbmp"), pic.Image);
		}

		[Fact]
		public void AboutOpensAndClosesWithOK()
		{
			main = Start();
			Form about = null;
			Ui.Answer(() => Ui.Click(main, "menuAbout_Click"), f => { about = f; Ui.Press("OK")(f); });
			Assert.IsType<FrmAbout>(about);
			Assert.Contains("SPAM", about.Text);
		}

		[Fact]
		public void HintTextFormsRoundTripAndBreakEveryTenCells()
		{
			SVGHint h = new SVGHint();
			h.AddHint(3, "faceno", "1&2");
			h.AddHint(12, "faceno", 5);
			h.AddHint(12, "rectangle", "0_0_48_64");
			h.SetHint(20, new Hashtable());
			// The hint text lists faceno:cell pairs, and "1&2" gives two pairs. Cell 12 starts a
			// new line because lines break every ten cells.
			Assert.Equal("1:3,2:3\r\n5:12\r\n", h.GetSVGHint());
			Assert.Equal("", h.GetHintString(20));
			SVGHint back = new SVGHint(h.GetAllHint());
			Assert.Equal(h.GetSVGHint(), back.GetSVGHint());
			// Only three cells carry tables, and the empty one counts among them.
			Assert.Equal(3, back.GetAllHint().Length);
			Assert.Equal("0_0_48_64", back.GetHintTable(12)["rectangle"]);
			// A cell with no hint returns null.
			Assert.Null(back.GetHintTable(1000));
			back.ClearFaceNO();
			Assert.Equal("", back.GetSVGHint());
		}
	}
}
