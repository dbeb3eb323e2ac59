/*
 * Loads a ghost's surface-to-sprite definition text in one of two formats and holds the result in
 * memory for lookups. ReadFromFile reads the whole file as Shift-JIS and readsvgdef turns CRLF
 * into commas and drops quotes. It then hands the text to readSVG3 when it starts with "SVG3",
 * otherwise to readSVG1. Both parsers pass surface/sprite pairs through addFaceSet into svgdefine,
 * which is sorted by surface number once parsing ends. SVG3 text can also fill the sequential and
 * alias dictionaries and free key=value properties. Nothing here clears these collections after
 * construction, so reading a second file into the same instance merges with what is already
 * loaded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;


namespace SVG
{
	/// <summary>
	/// サーフェスと画像リソースの対応関係一つを保持するクラス
	/// </summary>
	public class FaceSet : IComparable
	{
		public int surfaceno = 0;
		public int spriteno = 0;

		/// <summary>
		/// Orders by surfaceno alone, so List.Sort puts pairs in ascending surface order and sprite
		/// numbers play no part; e.g. comparing surface 5 with surface 3 gives 2, placing 5 after
		/// 3.
		/// </summary>
		public int CompareTo(Object obj)
		{
			// 自分以外のクラスと比較はできない
			if( obj is FaceSet )
			{
				// キャストして調べる
				FaceSet f = (FaceSet)obj;
				return this.surfaceno - f.surfaceno;
			} 
			else 
			{
				// 自分と比較対象のクラスが違う
				throw new ArgumentException("object is not a Temperature");
			}
		}
		
	}

	/// <summary>
	/// surface sequential情報を保持するクラス
	/// </summary>
	public class SequentialSet
	{
		/// <summary>
		/// One entry per '&gt;'-separated step, filled by SVG3sequentialParse: -666 for "*", -999
		/// for an empty or non-numeric step, otherwise the parsed number.
		/// </summary>
		public int[] animationset = null;
	}

	/// <summary>
	/// surface alias情報を保持するクラス
	/// </summary>
	public class AliasSet
	{
		/// <summary>
		/// One entry per '|'-separated item, filled by SVG3aliasParse; an item that is not a number
		/// is stored as 0.
		/// </summary>
		public int[] aliasset = null;
	}
		
	/// <summary>
	/// SVG定義用クラス
	/// </summary>
	public class SVGDef
	{
		/// <summary>
		/// Returned when a lookup finds nothing; GetNextSurfaceNo and GetPrevSurfaceNo also accept
		/// NOSURFACE as input meaning "start from an end".
		/// </summary>
		public const int NOSPRITE = -1;
		public const int NOSURFACE = -1;
        /// <summary>
        /// Holds SVG3 key=value lines, the "version" entry set by readsvgdef and, for SVG1, the
        /// sakura, unyu and surfacefile entries.
        /// </summary>
        private Dictionary<string, string> properties;
        /// <summary>
        /// addFaceSet keeps at most one entry per surface number; the list is in insertion order
        /// while parsing and in ascending surface order after readsvgdef sorts it.
        /// </summary>
        private List<FaceSet> svgdefine;
		/// <summary>
		/// Keyed by trigger number; a later sequential line with the same trigger replaces the
		/// earlier one.
		/// </summary>
		private Dictionary<int, SequentialSet> seqdefine;
		/// <summary>
		/// Keyed by "scope.id", e.g. "0.3" for sakura.3 and "1.3" for kero.3.
		/// </summary>
		private Dictionary<string, AliasSet> alidefine;

		/// <summary>
		/// Last sprite number chosen by SVG3surfaceParse, read by "+" targets; it carries across
		/// lines and starts at 0, so a first "+" gives sprite 1.
		/// </summary>
		private int prevIndexNo = 0;

        public YCommon.Debug debug;

		public SVGDef()
		{
            properties = new Dictionary<string, string>();
            svgdefine = new List<FaceSet>();
			seqdefine = new Dictionary<int, SequentialSet>();
			alidefine = new Dictionary<string, AliasSet>();
            prevIndexNo = 0;
            debug = new YCommon.Debug();
		}

        /// <summary>
        /// 指定されたスプライト番号に対するサーフェス番号を求める
        /// </summary>
        /// <param name="spriteno">スプライト番号</param>
        /// <returns>サーフェス番号の配列、ない場合は空の配列</returns>
		public int[] GetSurfaceId( int spriteno )
		{
			// Several surfaces can share one sprite (addFaceSet only warns), so every match is
			// collected by a full scan and sorted; no match gives an empty array.
			List<int> list = new List<int>();

            foreach (FaceSet f in svgdefine)
            {
                if (f.spriteno == spriteno)
                    list.Add(f.surfaceno);
            }

			list.Sort();
            return list.ToArray();
		}

        /// <summary>
        /// 指定されたサーフェス番号に対するスプライト番号を求める
        /// </summary>
        /// <param name="surfaceno">サーフェス番号</param>
        /// <returns>スプライト番号、ない場合は-1</returns>
		public int GetSpriteId( int surfaceno )
		{
            // Returns the first match, and because addFaceSet keeps one entry per surface number
            // there is at most one.
            foreach (FaceSet f in svgdefine)
            {
                if (f.surfaceno == surfaceno)
                {
                    return f.spriteno;
                }
            }

            return NOSPRITE;
		}

        /// <summary>
        /// 定義されているサーフェスの数を求める
        /// </summary>
        public int Count
        {
            get
            {
                return svgdefine.Count;
            }
        }

        /// <summary>
        /// 指定されたサーフェス番号にの次に定義されているサーフェス番号を求める
        /// </summary>
        /// <param name="surfaceno">サーフェス番号</param>
        /// <returns>次サーフェス番号</returns>
		public int GetNextSurfaceNo( int surfaceno )
		{
			// Steps through the sorted list; with surfaces [0,1,5], NOSURFACE gives 0, 1 gives 5,
			// 5 gives NOSURFACE, and an undefined 3 gives NOSURFACE.
			if( svgdefine == null || svgdefine.Count == 0 )  return NOSURFACE;
			
			if( surfaceno == NOSURFACE )
				return svgdefine[0].surfaceno;

			for( int i = 0; i < svgdefine.Count; i++ )
			{
				if( svgdefine[i].surfaceno == surfaceno )
				{
					if( i == (svgdefine.Count-1) )
						return NOSURFACE;
					else
						return svgdefine[i+1].surfaceno;
				}
			}
			return NOSURFACE;
		}

        /// <summary>
        /// 指定されたサーフェス番号にの前に定義されているサーフェス番号を求める
        /// </summary>
        /// <param name="surfaceno">サーフェス番号</param>
        /// <returns>前サーフェス番号</returns>
		public int GetPrevSurfaceNo( int surfaceno )
		{
			// Mirror of GetNextSurfaceNo; with surfaces [0,1,5], NOSURFACE gives 5, 5 gives 1 and
			// 0 gives NOSURFACE.
			if( svgdefine == null || svgdefine.Count == 0 )  return NOSURFACE;

			if( surfaceno == NOSURFACE )
				return svgdefine[svgdefine.Count-1].surfaceno;

			for( int i = 0; i < svgdefine.Count; i++ )
			{
				if( svgdefine[i].surfaceno == surfaceno )
				{
					if( i == 0 )
						return NOSURFACE;
					else
						return svgdefine[i-1].surfaceno;
				}
			}
			return NOSURFACE;
		}

		/// <summary>
		/// フェースセットのリストを返す
		/// </summary>
		public FaceSet[] GetFaseSets()
		{
            // ToArray makes a new array but holds the same FaceSet objects, so changing their
            // fields changes this definition.
            return svgdefine.ToArray();
		}

		/// <summary>
		/// SQUENSIALのリストを返す
		/// </summary>
		public Dictionary<int, SequentialSet> GetSequentialSets()
		{
			// Hands out the live dictionary, so changes by the caller change this instance.
			return seqdefine;
		}

		/// <summary>
		/// ALIASのリストを返す
		/// </summary>
		public Dictionary<string, AliasSet> GetAliasSets()
		{
			return alidefine;
		}

		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		public bool ReadFromFile( string filename )
		{
			FileInfo fi;
			StreamReader fin = null;
			string buf;
			
			// ファイルを開く
			try
			{
				fi = new FileInfo( filename );
				// FileShare.ReadWrite lets the file be opened while another process has it open
				// for writing; the bytes are decoded as Shift-JIS.
				fin = new StreamReader( fi.Open( FileMode.Open, FileAccess.Read, FileShare.ReadWrite), 
								Encoding.GetEncoding("Shift-JIS") );
				buf = fin.ReadToEnd();
				fin.Close();
			}
			catch( Exception ex )
			{
				// Any failure while opening, reading or decoding is logged and reported as false,
				// and nothing is parsed.
				debug.Error("ファイル " + filename + "のオープンに失敗しました:" + ex.Message );
				if( fin != null )  fin.Close();
				return false;
			}
            return readsvgdef(buf);
		}

        /// <summary>
        /// bindファイルパースの実体
        /// </summary>
        private bool readsvgdef(string buf)
        {
            //改行を「,」に置き換え、「"」文字を削除
            buf = buf.Replace("\r\n", ",");
            // With each CRLF turned into a comma, lines and comma-separated items in a line become
            // equal tokens; e.g. "0:0\r\n1:+" becomes "0:0,1:+". Only CRLF pairs are turned into
            // commas.
            buf = buf.Replace("\"", "");

            bool ret;
            //SVG3ファイルであった場合
            if (buf.StartsWith("SVG3"))
            {
                // The format is chosen only by whether the whole text begins with "SVG3"; anything
                // else is treated as SVG1.
                SetProperty("version", "SVG3");
                ret = readSVG3(buf);
            }
            else
            {
                SetProperty("version", "SVG1");
                ret = readSVG1(buf);
            }

            // Sorting once after parsing is what gives Next/Prev and GetFaseSets ascending surface
            // order.
            svgdefine.Sort();

            return ret;
        }
        
        /// <summary>
        /// SVG3のパースを行う
        /// </summary>
        /// <param name="str">パース対象文字列</param>
        private bool readSVG3(string str)
        {
            //,で文字列を分けて配列に格納
            string[] swords = str.Split(new Char[] { ',' });

            //各トークンごとに処理していく
            for (int j = 0; j < swords.Length; j++)
            {
                //[EOF]マーカーが来たら終了
                if (swords[j] == "/EOF")
                    break;


                //空白か/から始まる文字(コメント扱い)であれば無視
                if (swords[j].Length == 0 || swords[j].StartsWith("/"))
                    continue;
               
                // The /EOF test has to run before the comment test, since "/EOF" also starts with
                // "/" and would otherwise be skipped, letting tokens after it be parsed. Tokens
                // are parsed one by one, linked only through prevIndexNo.
                this.SVG3dataStringParse(swords[j]);
            }
            // Bad tokens only produce warnings, so SVG3 parsing reports success whatever the
            // content.
            return true;
        }

        /// <summary>
        /// SVGの一行ブロック文字列の解析
        /// </summary>
        /// <param name="str">解析対象文字列</param>
        private void SVG3dataStringParse(string str)
        {
            // The number of '='-separated pieces picks the token kind: none gives a bare surface
            // line like "0-11:*", one gives "surface=..." or a property, and two gives sequential
            // or alias such as "sequential=[10]=[11>12>*]".
            string[] s1 = str.Split(new Char[] { '=' });

            //一行トークンはsurfacedefのみ
            if (s1.Length == 1)
            {
                SVG3surfaceParse(s1[0]);
                return;
            }
            //プロパティ情報
            else if (s1.Length == 2)
            {
              //均一化表記
                s1[0] = s1[0].ToLower();

                // Only the key is lowered; the value is stored as written.
                if (s1[0] == "surface")
                {
                    SVG3surfaceParse(s1[1]);
                }
                else
                {
                    this.debug.Trace("add property " + s1[0] + " = " + s1[1]);
                    this.SetProperty(s1[0], s1[1]);
                }
                return;
            }
            //パターン情報
            else if (s1.Length == 3)
            {
                //均一化表記
                s1[0] = s1[0].ToLower();

                if (s1[0] == "sequential")
                {
                    this.SVG3sequentialParse(s1[1], s1[2]);
                }
                else if (s1[0] == "alias")
                {
                    this.SVG3aliasParse(s1[1], s1[2]);
                }
                else
                {
                    this.debug.Warning(str + "はsequentialでもaliasでもありません。無視します。");
                }
                return;
            }
            
            //全てに当てはまらない場合
            this.debug.Warning(str + "は=で結ばれたブロックになっていません。無視します。");
        }

        /// <summary>
        /// SVGのsequentialブロックの解析
        /// </summary>
        /// <param name="basetxt">解析対象記述のトリガー部分</param>
        /// <param name="animtxt">解析対象記述の一連の文字列</param>
        private void SVG3sequentialParse(string basetxt, string animtxt)
        {
            // Example "sequential=[10]=[11>12>*]": basetxt "[10]" gives trigger 10, animtxt
            // becomes "11>12>*" and then [11,12,-666], stored under seqdefine[10].
            SequentialSet sequence = new SequentialSet();
            
            //[]を削除
            basetxt = basetxt.Trim(new char[] {'[', ']', ' ', '\t'});
            
            //指定されたベース文字列を数値に変換
            int id;
            {
                int p;
                // A non-numeric trigger drops the whole sequential entry.
                bool r1 = Int32.TryParse(basetxt, out p);
                if (r1)
                {
                    id = p;
                }
                else
                {
                    debug.Warning("不正なsequential記述です:" + basetxt);
                    return;
                }
            }
            
            
            //[]を削除
           animtxt = animtxt.Trim(new char[] { '[', ']', ' ', '\t' });

            //sequential情報を数値変換
            string[] anims;
            {
                anims = animtxt.Split(new char[] { '>' });

                //アニメーションの数だけリストを確保
                sequence.animationset = new int[anims.Length];
                for (int i = 0; i < anims.Length; i++)
                {
                    // The -999 default stays for an empty step such as the middle of "11>>12" or a
                    // non-numeric one, so the array keeps one slot per piece and positions are
                    // preserved.
                    int buf = -999;
                    if (anims[i] != "")
                    {
                        if (anims[i] == "*")
                        {   //指定されたトリガーに戻ることを示す
                            buf = -666;
                        }
                        else
                        {
                            int anim;
                            bool bAnim = Int32.TryParse(anims[i], out anim);
                            if (bAnim)
                            {
                                buf = anim;
                            }
                            else
                            {
                                debug.Warning("不正なsequential記述です:" + anims[i]);
                            }
                        }
                    }
                    sequence.animationset[i] = buf;
                }
            }

            //Dictionaryに格納
            seqdefine[id] = sequence;
        }

        /// <summary>
        /// SVGのaliasブロックの解析
        /// </summary>
        /// <param name="basetxt">解析対象記述のトリガー部分</param>
        /// <param name="aliastxt">解析対象記述の一連の文字列</param>
        private void SVG3aliasParse(string basetxt, string aliastxt)
        {
            // Example "alias=[kero.2]=[5|6|x]": scope 1, id 2, aliasset [5,6,0], stored under key
            // "1.2".
            AliasSet al = new AliasSet();

            //[]を削除
            basetxt = basetxt.Trim(new char[] { '[', ']', ' ', '\t' });
            
            //.で比較
            string[] s1 = basetxt.Split( new char[] { '.'} );

            //数が合わない
            if( s1.Length != 2 )
            {
                debug.Warning("不正なalias記述です:" + aliastxt );
                return;
            }

            //sakura or kero
            int scope;
            // The scope name is compared without case; an unknown name is warned about but still
            // filed under scope 0.
            if( s1[0].ToLower() == "sakura" )  scope = 0;
            else if( s1[0].ToLower() == "kero" ) scope = 1;
            else
            {
                debug.Warning("不正なalias記述です:" + s1[0] );
                scope  = 0;
            }

            //0-indexed number
            int id;
            {
                int buf;
                bool ret = Int32.TryParse(s1[1], out buf);

                    // A non-numeric id drops the whole alias entry.
                    if( ret ) id = buf;
                    else
                    {
                        debug.Warning("不正なalias記述です:" + s1[1] );
                        return;
                    }
            }

            //[]を削除
            aliastxt = aliastxt.Trim(new char[] { '[', ']', ' ', '\t' });

            //比較
            string[] alias = aliastxt.Split( new char[] {'|'} );

            //比較して変換
            al.aliasset = new int[ alias.Length ];

            for( int i = 0; i < alias.Length; i++ )
            {
                // An unparseable item keeps the 0 default, so the array length still matches the
                // item count.
                int buf = 0;
                int number;
                bool ret = Int32.TryParse( alias[i], out number );
                if( ret )   buf = number;
                else
                {
                    debug.Warning("不正なalias記述です:" + alias[i] );
                }
                al.aliasset[i] = buf;
            }

            //キーを合成し、登録
            alidefine[String.Concat(scope.ToString(),".", id.ToString())] = al;

        }

        /// <summary>
        /// SVGのsurfaceブロックの解析
        /// </summary>
        /// <param name="str">解析対象記述</param>
        private void SVG3surfaceParse(string str)
        {
            // Accepts "from-to:target" or "n:target". A "*" target maps each surface to its own
            // number, "+" to prevIndexNo+1, and a number maps every surface in the range to that
            // sprite. E.g. "3-5:*" adds (3,3),(4,4),(5,5), and "6:+" then adds (6,6).
            string[] s1;
            int from = 0;
            int to = 0;
            int y = 0;

            //行の取得と整形
            string buf = str.Trim();
            if( buf == "" || buf.StartsWith("SVG3:") )
            {
                //空白行とSVG3:を含む行は解析対象外
                return;
            }
            buf = buf.Trim();

            //:による分離
            s1 = buf.Split(new Char[] { ':' });

            //:による分離の確認
            if (s1.Length != 2)
            {
                // Zero or more than one ':' rejects the token.
                debug.Warning(str + " は正しく:で区切られたブロックではありません。無視します。");
                return;
            }

             //範囲アンカーの探索
            if( s1[0].IndexOf('-') != -1 )
            {
                //-による分離
                string[] ab = s1[0].Split(new char[] { '-' } );

                //-による分離の確認
                if( ab.Length != 2 )
                {
                    // A negative bound splits into more pieces, e.g. "-1-3" gives three, and the
                    // token is rejected.
                    debug.Warning(str + " は正しく-で区切られたブロックではありません。無視します。");
                    return;
                }

                int a, b;
                bool r1 = Int32.TryParse(ab[0], out a);
                bool r2 = Int32.TryParse(ab[1], out b);
                if (r1 && r2)
                {
                    from = a;
                    to = b;
                }
                else
                {
                    debug.Warning(str + " 中に含まれるのは数字ではありません。無視します。");
                    return;
                }
            }
            else
            {
                int a;
                bool r1 = Int32.TryParse(s1[0], out a);
                if (r1)
                {
                    from = to = a;
                }
                else
                {
                    //数字以外の文字か調べる
					if( s1[0] != "SVG3" )
					{
						debug.Warning(str + " 中に含まれるのは数字ではありません。無視します。");
						return;
					}
                }
            }

            //範囲不正
            if( from > to )
            {
                // A reversed range such as "5-3" is dropped whole.
                debug.Warning("範囲記述でfromの方がtoより大きいです。無視します:from=" + from + " to=" + to );
                return;
            }

            //実際の対応付けの作成
            for( int n = from; n <= to; n++ )
            {
                //作成するインデックス位置を確定
                 if( s1[1].StartsWith("*") )
                {
                    //FaceNo
                    y = n;
                }
                else if( s1[1].StartsWith("+") )
                {   //前回指定分プラス１
                    // prevIndexNo changes on every pass, so "+" counts up within a range: after
                    // sprite 9, "0-2:+" adds (0,10),(1,11),(2,12).
                    y = this.prevIndexNo + 1;
                }
                else
                {
                    int a;
                    bool r1 = Int32.TryParse(s1[1], out a);
                    if (r1)
                    {
                        y = a;
                    }
                    else
                    {
                        debug.Warning(str + " 中に含まれるのは数字ではありません。無視します。");
                        // A non-numeric target stops on the first surface, so nothing in the range
                        // is added.
                        return;
                    }
                }

                //対応付けを追加
                this.addFaceSet(n, y);
                // Updated even when addFaceSet ignores the pair (index -1 or an exact duplicate),
                // so "4:-1" followed by "5:+" maps surface 5 to sprite 0.
                prevIndexNo = y;
            }
        }
   
        /// <summary>
        /// SVG1のパースを行う
        /// </summary>
        /// <param name="str">パース対象文字列</param>
        private bool readSVG1(string str)
        {
            string[] s1;
            try
            {
                // Example "x,name1,name2,basic,faces.png,12:20" stores the sakura, unyu and
                // surfacefile properties, maps surfaces 0-11 to themselves and adds (12,20). Fewer
                // than five fields makes the indexing throw, which is logged and returns false.
                s1 = str.Split(new Char[] { ',' });
                SetProperty("sakura", s1[1]);
                SetProperty("unyu", s1[2]);
                SetProperty("surfacefile", s1[4].Trim(new char[] { '"' }) );
            }
            catch (Exception ex)
            {
                debug.Error(str + "は不正な文字列です" + ex.Message);
                return false;
            }
            // BASIC定義は0~11固定であるから、すべての顔に対して同じ番号を割り当てる
            if (s1[3].ToLower().IndexOf("basic") != -1)
            {
                // These pairs are added before the explicit ones, so a later "3:15" replaces
                // surface 3 through addFaceSet's overwrite branch.
                for (int i = 0; i < 12; i++) addFaceSet(i, i);
            }

            //５番目からは２重定義済の処理
            for (int i = 5; i < s1.Length; i++)
            {
                //空白文字
                if (s1[i].Length == 0)   continue;

                //ghostの開始が来た
                if (s1[i].ToLower() == "ghost")
                {
                    // A "ghost" token ends reading; later tokens are not used and the result is
                    // still true.
                    debug.Warning("Double Ghost.break.");
                    break;
                }

                if (s1[i].IndexOf(':') != -1)
                {
                    string[] ab = s1[i].Split(new char[] { ':' });

                    int a, b;
                    bool r1 = Int32.TryParse(ab[0], out a);
                    bool r2 = Int32.TryParse(ab[1], out b);
                    if (r1 && r2)
                    {
                        // Field 4 is the surface file, so explicit pairs are read from field 5
                        // onward in "surface:sprite" form.
                        this.addFaceSet(a, b);
                    }
                    else
                    {
                        debug.Warning("token " + s1[i] + " is illegal.");
                    }
                }
                else
                {
                    debug.Warning("token " + s1[i] + " is ignored.");
                }
            }
            return true;
        }

        /// <summary>
        /// 顔とスプライトのセットを追加する
        /// </summary>
        /// <param name="faceno">顔番号</param>
        /// <param name="index">スプライト番号</param>
        private void addFaceSet(int faceno, int index)
        {
            debug.Trace(" num:" + (this.svgdefine.Count+1) + " face:" + faceno + " index:" + index);

            // Rules: sprite -1 adds nothing, -2 removes the surface, an exact duplicate pair is
            // ignored, a known surface gets its sprite replaced in place, and a sprite shared by
            // several surfaces is allowed with a warning. Together these keep one entry per
            // surface number.
            bool add = true;

            //-1は何も参照しないSVGを示す、よってなにもしない
            if (index == -1)
            {
                return;
            }
            else if (index == -2)
            {
                //サーフェス定義の取り消しを示すと判断する。
                for (int i = 0; i < this.svgdefine.Count; i++)
                {
                    FaceSet f = this.svgdefine[i];

                    if (f.surfaceno == faceno)
                        this.svgdefine.Remove(f);
                }
                return;
            }

            //ダブり定義処理用のフラグ
            bool knownDoubling = false;

            //通常追加、ダブり定義、上書きを処理
            foreach (FaceSet f in svgdefine)
            {
                // The exact-pair case is tested first so a duplicate is not reported as an
                // overwrite; breaking at the first surface match is enough because there is only
                // one.
                if (f.surfaceno == faceno && f.spriteno == index)
                {
                    debug.Warning("既に存在するスプライトとサーフィスの組み合わせが指定されました。無視します。(" + index + "," + faceno + ")");
                    add = false;
                    break;
                }
                else if (f.surfaceno == faceno)
                {
                    debug.Warning("サーフィス番号 " + faceno + " は既に存在するため、" + index + " で上書きされます。");
                    f.spriteno = index;
                    add = false;
                    break;
                }
                //ダブり定義
                else if (f.spriteno == index)
                {
                    //交通整理のため、1つのスプライトに複数の定義がなされているのは最初のデータに関してのみ出す
                    if (!knownDoubling)
                    {
                        // knownDoubling is local, so this warning appears at most once per call
                        // rather than once per file.
                        debug.Warning("スプライト " + index + " に２つ以上のサーフィスが割り当てられました。");
                        knownDoubling = true;
                    }
                }
            }


            // A new pair is added only when no entry with the same surface number exists.
            if (add)
            {
                FaceSet fs = new FaceSet();
                fs.surfaceno = faceno;
                fs.spriteno = index;
                this.svgdefine.Add(fs);
            }
        }

        /// <summary>
        /// SVGファイル情報取得用プロパティ
        /// </summary>
        /// <param name="key">探すキー</param>
        public String GetProperty(String key)
        {
            if (null == properties)
            {
                // A missing key and a key stored with an empty value both return an empty string;
                // IsProperty tells them apart.
                return String.Empty;
            }

            if (properties.ContainsKey(key) == true)
            {
                return properties[key];
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// SVGファイルが指定されたプロパティを所有しているか
        /// </summary>
        /// <param name="key">探すキー</param>
        public Boolean IsProperty(String key)
        {
            if (null == properties)
            {
                return false;
            }

            return this.properties.ContainsKey(key);
        }

        /// <summary>
        /// プロパティの変更 key値が登録済みの場合上書き 未登録の場合新規作成
        /// </summary>
        /// <param name="key">key値</param>
        /// <param name="val">変更の値</param>
        public Boolean SetProperty(String key, String val)
        {
            if (null == properties)
            {
                // The constructor sets properties and nothing else reassigns it, so this returns
                // true in practice, overwriting any earlier value for the key.
                return false;
            }

            properties[key] = val;

            return true;
        }

        /// <summary>
        /// SVG設定ファイルの情報全てを取得する
        /// </summary>
        public String GetAllProperties()
        {
            // Each entry is written as key=value followed by CRLF in dictionary enumeration order,
            // e.g. "version=SVG3\r\n".
            StringBuilder str = new StringBuilder();

            foreach (string key in properties.Keys)
            {
                str.Append(key);
                str.Append("=");
                str.Append(properties[key]);
                str.Append("\r\n");
            }
            

            return str.ToString();
        }

        /// <summary>
        /// プロパティハッシュを返す。
        /// </summary>
        public Dictionary<string, string> GetPropertieTable()
        {
            // Returns the live dictionary, not a copy.
            return properties;
        }
	}
}
