using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace SVGPICMAKER
{
	/// <summary> 動畫提示資料 </summary>
	public class SVGHint : ICloneable
	{

		public SVGHint() {
			hints=new Hashtable[MAXINDEX];
		}
		public SVGHint(Hashtable[] h):this() {
			// Copies only the array of references, so the new object shares each Hashtable with the
			// source; a source longer than 1000 slots throws.
			h.CopyTo(hints,0);
		}
		public SVGHint(string[] strs) {
			hints=new Hashtable[MAXINDEX];
			for(int i=0;i<strs.Length;i++){
				string str=strs[i];
				string[] hintstrs=str.Split(new char[]{','});
				Hashtable hash=new Hashtable();
				for(int j=0;j<hintstrs.Length;j++){
					string stmp=hintstrs[j];
					string[] hstrs=stmp.Split(new char[]{'='});
					if(hstrs.Length==2){
						// Add throws on a repeated key within one line, and a pair with a second
						// '=' is skipped.
						hash.Add(hstrs[0],hstrs[1]);
					}
				}
				if(hash.ContainsKey("spriteid")){
					// The spriteid pair picks the slot and is dropped from the table, so a round
					// trip through GetAllHint yields the same tables; lines without it are
					// ignored, and an index outside 0..999 throws.
					int index=int.Parse((string)(hash["spriteid"]));
					hash.Remove("spriteid");
					hints[index]=hash;
				}
			}
		}

		public void AddHint(int svgindex,string key,Object hint) {
			if(hints[svgindex]==null)hints[svgindex]=new Hashtable();
			hints[svgindex][key]=hint;
		}
		public Hashtable GetHintTable(int svgindex) {
			// Only this reader range-checks; the other index methods throw outside 0..999.
			if(svgindex<0 || svgindex>=MAXINDEX)return null;
			return hints[svgindex];
		}
		public string GetHintString(int svgindex) {
			if(hints[svgindex]==null)return "";
			StringBuilder sb = new StringBuilder();
			foreach(string key in hints[svgindex].Keys){
				sb.Append(",");
				sb.Append(key);
				sb.Append("=");
				sb.Append(hints[svgindex][key]);
			}
			// Drops the leading comma, so a present but empty table yields "".
			if(sb.Length!=0)sb.Remove(0,1);
			return sb.ToString();
		}
		/// <summary> 透過循序主OUTLINE來取得所有的提示資訊 </summary>
		public string[] GetAllHint(){
			ArrayList al=new ArrayList();
			for(int i=0;i<hints.Length;i++){
				if(hints[i]!=null){
					al.Add("spriteid="+i.ToString()+","+GetHintString(i));
				}
			}
			return (string[])al.ToArray(typeof(string));
		}
		/**
		 * 用在Outline移除時，直接刪除該OUTLINE的所有提示
		 * */
		public void SetHint(int index,Hashtable hint){
			// Passing null removes every hint for that index.
			hints[index]=hint;
			
		}
		public void ClearFaceNO(){
			for(int i=0;i<MAXINDEX;i++){
				if(hints[i]!=null && hints[i].ContainsKey("faceno")){
					hints[i].Remove("faceno");
				}
			}
		}
		/// <summary>  取出crrspdata格式的資料  </summary>
		public string GetSVGHint() {
			StringBuilder sb = new StringBuilder();
			bool b = true;
			
			for(int i=0;i<hints.Length;i++){
				// Starts a new line before each block of ten slots, but only once something has
				// been written, so there are no leading or blank lines.
				if(i%10==0 && !b){
						sb.Append("\r\n");
						b=true;
				}
				if(hints[i]!=null && hints[i].ContainsKey("faceno")){
					if(!b)sb.Append(",");
					string faceno = hints[i]["faceno"].ToString();
					// One slot can hold several face numbers joined by '&'; each becomes a
					// face:slot pair, e.g. "3&5" in slot 12 gives "3:12,5:12".
					string[] f = faceno.Split(new char[]{'&'});
					for(int t=0;t<f.Length;t++){
						if(t!=0)sb.Append(",");
						sb.Append(f[t]);
						sb.Append(":");
						sb.Append(i.ToString());
						b=false;
					}
				}
			}
			return sb.ToString();
		}
		/** <summary> 交換提示的outline Index</summary> */
		public void SwapHint(int index1,int index2){
			Hashtable tmp = hints[index1];
			hints[index1]=hints[index2];
			hints[index2]=tmp;
		}
		/** <summary> 複製 </summary> */
		public object Clone() {
			// Each slot's table is copied too, so that a change to the clone leaves this one as it is.
			SVGHint c=new SVGHint();
			for(int i=0;i<MAXINDEX;i++)if(hints[i]!=null)c.hints[i]=(Hashtable)hints[i].Clone();
			return c;
		}
		private Hashtable[] hints;
		private static int MAXINDEX=1000;
	}
	/// <summary>
	/// Summary description for FrmText.
	/// </summary>
	public class FrmText : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox txtMain;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmText()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmText));
			this.txtMain = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtMain
			// 
			this.txtMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtMain.Location = new System.Drawing.Point(0, 0);
			this.txtMain.Multiline = true;
			this.txtMain.Name = "txtMain";
			this.txtMain.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMain.Size = new System.Drawing.Size(292, 273);
			this.txtMain.TabIndex = 0;
			this.txtMain.Text = "";
			// 
			// FrmText
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.txtMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FrmText";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
