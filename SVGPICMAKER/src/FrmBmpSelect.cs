/*
 * Handlers of the sprite editor that set up its first display state and place the selection
 * rectangle. Each one changes the selection fields and then hands off to the editor's shared size
 * or refresh code, so the cropped view follows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SVGPICMAKER {
	public partial class FrmBmp
	{
		/// <summary>
		/// 比較表示用の半透明属性、点滅タイマー、補間方法、倍率、SVGの枠サイズを初期化する
		/// </summary>
		private void FrmBmp_Load(object sender, System.EventArgs e)
		{
			// This half-alpha attribute is what the compare view uses to draw the crop over the
			// cell beneath it.
			this.ia=GetAlphaImageAtt(0.5f);
			this.tmrBmp.Start();
			this.cboMethod.SelectedIndex=0;
			this.nUDRatio.Value=100;
			// Called with null arguments as if the SVG button were pressed, so the frame size is
			// fixed before the layout is resized.
			this.btnSVG_Click(null,null);
			ResizeLayout();
		}

		/// <summary>
		/// 読み込んだ画像全体を選択範囲にする
		/// </summary>
		private void btnAllSelect_Click(object sender, System.EventArgs e)
		{
			if(this.facebmp==null)return;
			this.selRec.Location=Point.Empty;
			this.nUDWidth.Value=this.facebmp.Width;
			this.nUDHeight.Value=this.facebmp.Height;
			// Calls the width/height handler directly, so select-all takes the same path as
			// editing the boxes by hand.
			this.nUDWH_ValueChanged(null,null);
		}

		/// <summary>
		/// selw x selh の選択範囲を(x,y)を中心に置く
		/// </summary>
		void SelectAt(int x,int y) {
			// For example, a 48 x 64 frame centred on (72,96) gives (48,64,48,64). Nothing here
			// keeps the rectangle inside the image.
			this.selRec=new Rectangle(x-this.selw/2,y-this.selh/2,this.selw,this.selh);
			this.RefreshAll();
		}
	}
}
