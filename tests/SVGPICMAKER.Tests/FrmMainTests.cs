using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SVGPICMAKER.Tests
{
	public class FrmMainTests
	{
		/// <summary>
		/// Shows the main window as Main does. Under the test host the first command-line
		/// argument is not a project, so the project it names fails to open with a message.
		/// </summary>
		internal static FrmMain Start()
		{
			FrmMain main = new FrmMain();
			Ui.Answer(() => main.Show(), Ui.Press("OK"));
			return main;
		}

		[Fact]
		public void StartOpensTheWindowAndTriesTheCommandLineProject()
		{
			FrmMain main = Start();
			Assert.True(main.Visible);
			Assert.Equal(6, main.Menu.MenuItems.Count);
			Assert.Equal(main.ClientSize.Height, Ui.Get<Panel>(main, "pnlControl").Bottom);
			main.Close();
		}
	}
}
