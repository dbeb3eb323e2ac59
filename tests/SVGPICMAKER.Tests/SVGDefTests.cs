/*
 * Exercises SVGDef's parsing of definition files. Each test writes its lines to a Shift-JIS, CRLF
 * file through WriteDef, loads it with Read, and checks the resulting surface-to-sprite mappings,
 * properties, sequential and alias sets, browsing order, and how a missing file is handled.
 */
using System;
using System.IO;
using System.Text;
using SVG;
using Xunit;

namespace SVGPICMAKER.Tests
{
	public class SVGDefTests
	{
		/// <summary>Writes lines as a definition file does: Shift-JIS, CRLF.</summary>
		internal static string WriteDef(string dir, params string[] lines)
		{
			string path = Path.Combine(dir, "ghost.txt");
			// Every line, including the last, ends in CRLF, so the parser always sees a terminated
			// final line.
			File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", Encoding.GetEncoding("Shift-JIS"));
			return path;
		}

		static SVGDef Read(params string[] lines)
		{
			SVGDef svg = new SVGDef();
			// Asserting success here lets each test go straight to the parsed contents.
			Assert.True(svg.ReadFromFile(WriteDef(Ui.TempDir(), lines)));
			return svg;
		}

		[Fact]
		public void ReadsShiftJisSvg3Definition()
		{
			SVGDef svg = Read("SVG3:SSTP-Viewer-Ghost for Ver.3", "sakura=さくら", "surfacefile=ghost.png",
				"surface=", "0:0,10:3", "11-12:+", "13:*", "sequential=[0=0>1>*]", "alias=[kero.10=3|4]", "/EOF", "20:9");

			// Five surfaces: 0, 10, 11, 12 and 13. The line after /EOF is ignored, so 20 stays
			// unmapped.
			Assert.Equal(5, svg.Count);
			// "+" continues numbering from the previous sprite 3, so 11 gets 4 and 12 gets 5.
			Assert.Equal(4, svg.GetSpriteId(11));
			Assert.Equal(5, svg.GetSpriteId(12));
			Assert.Equal(13, svg.GetSpriteId(13));
			Assert.Equal(-1, svg.GetSpriteId(20));
			Assert.Equal(new[] { 10 }, svg.GetSurfaceId(3));
			Assert.Equal("さくら", svg.GetProperty("sakura"));
			Assert.Equal("SVG3", svg.GetProperty("version"));
			Assert.Equal(string.Empty, svg.GetProperty("url"));
			Assert.Contains("sakura=さくら\r\n", svg.GetAllProperties());
			Assert.Equal(new[] { 0, 1, -666 }, svg.GetSequentialSets()[0].animationset);
			Assert.Equal(new[] { 3, 4 }, svg.GetAliasSets()["1.10"].aliasset);
		}

		[Fact]
		public void BrowsesSurfacesInAscendingOrderAndStopsAtEitherEnd()
		{
			// The surfaces are listed out of order, yet GetFaseSets returns them sorted.
			SVGDef svg = Read("SVG3", "surface=", "5:1,1:2,3:0");
			Assert.Equal(new[] { 1, 3, 5 }, Array.ConvertAll(svg.GetFaseSets(), f => f.surfaceno));
			Assert.Equal(1, svg.GetNextSurfaceNo(SVGDef.NOSURFACE));
			Assert.Equal(5, svg.GetNextSurfaceNo(3));
			Assert.Equal(SVGDef.NOSURFACE, svg.GetNextSurfaceNo(5));
			Assert.Equal(5, svg.GetPrevSurfaceNo(SVGDef.NOSURFACE));
			Assert.Equal(SVGDef.NOSURFACE, svg.GetPrevSurfaceNo(1));
			// Surface 4 is not defined, so it has no next surface.
			Assert.Equal(SVGDef.NOSURFACE, svg.GetNextSurfaceNo(4));
		}

		[Fact]
		public void LaterLinesOverwriteCancelAndSkipMappings()
		{
			SVGDef svg = Read("SVG3", "surface=", "1:1,2:2,3:3", "1:7", "2:-2", "4:-1", "5-4:0", "x:1");
			// Only surfaces 1 and 3 remain. The -2 entry removes surface 2, the -1 entry is not
			// counted, and the reversed range and non-numeric key are skipped.
			Assert.Equal(2, svg.Count);
			Assert.Equal(7, svg.GetSpriteId(1));
			Assert.Equal(-1, svg.GetSpriteId(2));
			Assert.Equal(-1, svg.GetSpriteId(4));
		}

		[Fact]
		public void ReadsSvg1BasicSetThenItsPairs()
		{
			SVGDef svg = Read("SVG1,さくら,うにゅう,BASIC,\"ghost.png\",0:20,30:31");
			Assert.Equal("SVG1", svg.GetProperty("version"));
			Assert.Equal("ghost.png", svg.GetProperty("surfacefile"));
			// The BASIC set contributes twelve surfaces, with 11 mapping to itself. The pair 0:20
			// overrides one of them and 30:31 adds a thirteenth.
			Assert.Equal(13, svg.Count);
			Assert.Equal(20, svg.GetSpriteId(0));
			Assert.Equal(11, svg.GetSpriteId(11));
			Assert.Equal(31, svg.GetSpriteId(30));
		}

		[Fact]
		public void FileThatCannotBeOpenedReturnsFalseAndReportsTheError()
		{
			// Console.Error is redirected to capture the report and restored in finally, so later
			// tests write to the real stream.
			TextWriter old = Console.Error;
			StringWriter err = new StringWriter();
			Console.SetError(err);
			try { Assert.False(new SVGDef().ReadFromFile(Path.Combine(Ui.TempDir(), "none.txt"))); }
			finally { Console.SetError(old); }
			Assert.Contains("none.txt", err.ToString());
		}
	}
}
