/*
 * Static helpers that write a byte file to the app directory and read binary data assets. Every
 * reader reduces the name to its base before the first dot, asks get_data_bundle_name for a bundle
 * path, loads a TextAsset from that AssetBundle or else from Resources, unloads the bundle, and
 * sets GSYS.res_unload_req_flg. Errors are caught and stored in err_msg instead of thrown.
 * fread_buff fills the shared buff, fread(name) returns a new array, and the other fread overloads
 * copy into a caller's buffer.
 */
using System;
using System.IO;
using UnityEngine;

public class sysFile {
	public static string err_msg;		//エラーメッセージ
	/// <summary>
	/// Shared by every fread_buff call, which returns this same array, so the next call overwrites
	/// it; an asset longer than 409600 bytes makes BlockCopy throw, ending with len 0.
	/// </summary>
	public static byte[] buff = new byte[409600];
	/********************************************************************/
	/*		ファイル書き出し											*/
	/********************************************************************/
	public static int fwrite( string fname , byte[] buf , int size ) {
		FileStream stream = null;
		// rt never changes, so fwrite returns 0 whether or not the write worked; only err_msg
		// shows a failure, and it is not cleared on success.
		int rt = 0;
		int wp = fname.IndexOf(".");
		// A name without a dot gets .bmp, e.g. shot becomes shot.bmp while shot.png is kept;
		// FileMode.Create then replaces any existing file.
		if( wp == (-1) ) {
			fname = fname + ".bmp";
		}
		try {
			stream = new FileStream( Glb.Wk.app_dir+fname , FileMode.Create , FileAccess.Write );
			stream.Write( buf , 0 , size );
		}
		catch( System.Exception e ) {
			err_msg = e.ToString();
		}finally {
			if( stream != null ) {
				stream.Close();
				stream.Dispose();
			}
		}
		return rt;
	}

	/********************************************************************/
	/*		ファイル読み込み( 一時格納バッファを使用 )					*/
	/********************************************************************/
	public static byte[] fread_buff( string name , out int len , bool japan = true ) {
		string pName;
		FileStream stream = null;
		TextAsset res = null;
		int err_step = 0;
		AssetBundle bundle = null;
		string resource_path = string.Empty;

		pName = name;
		// When japan is false, names containing set1 are first tried with an e prefix, e.g. set1_a
		// becomes eset1_a, and err_step marks that a fallback is possible.
		if ( !japan && pName.IndexOf("set1") >= 0 ) {
			pName = "e" + name;
			err_step = 1;
		}

		int wp = pName.IndexOf(".");
		if( wp == (-1) ) {
			pName = pName + ".bin";
		}
		//_BaseName取得
		wp = pName.IndexOf(".");
		// Only the base name before the first dot picks the bundle and names the asset to
		// load.
		pName = pName.Substring(0,wp);

		len = 0;
		try {
			// A null path means the asset is not in a bundle and comes from Resources.
			resource_path = Glb.Wk.game_system.get_data_bundle_name(pName);
			if ( resource_path != null ) {
				bundle = AssetBundle.LoadFromFile( resource_path );
				res = bundle.LoadAsset(pName) as TextAsset;
			} else {
				res = Resources.Load(pName) as TextAsset;
			}
			if( res != null ) {
				Buffer.BlockCopy( res.bytes , 0 , buff , 0 , res.bytes.Length );
				len = res.bytes.Length;
			}
		}
		catch( System.Exception e ) {
			err_msg = e.ToString();
			len = 0;
		}finally {
			if ( bundle != null ) {
				// Unload(false) releases the bundle but keeps loaded assets; the bytes are already
				// copied by then.
				bundle.Unload( false );
			}
			if( stream != null ) {
				stream.Close();
				stream.Dispose();
				stream = null;
			}
			res = null;
		}
		/* ファイル読み込みに失敗したら日本語の為、英語を読み込む */
		if ( err_step == 1 && len == 0 ) {
			try {
				resource_path = Glb.Wk.game_system.get_data_bundle_name(name);
				if ( resource_path != null ) {
					bundle = AssetBundle.LoadFromFile( resource_path );
					res = bundle.LoadAsset(name) as TextAsset;
				} else {
					res = Resources.Load(name) as TextAsset;
				}
				if( res != null ) {
					Buffer.BlockCopy( res.bytes , 0 , buff , 0 , res.bytes.Length );
					len = res.bytes.Length;
				}
			}
			catch( System.Exception e ) {
				err_msg = e.ToString();
				len = 0;
			}finally {
				if ( bundle != null ) {
					bundle.Unload( false );
				}
				if( stream != null ) {
					stream.Close();
					stream.Dispose();
					stream = null;
				}
				res = null;
			}
		}
		GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示

		// buff is returned even on failure, so callers must rely on len.
		return buff;
	}
	/********************************************************************/
	/*		ファイル読み込み											*/
	/********************************************************************/
	public static byte[] fread( string name ) {
		FileStream stream = null;
		BinaryReader reader = null;
		byte[] rt_buf = null;
		TextAsset res = null;
		AssetBundle bundle = null;

		int wp = name.IndexOf(".");
		if( wp == (-1) ) {
			name = name + ".bin";
		}
		//_BaseName取得
		wp = name.IndexOf(".");
		name = name.Substring(0,wp);
		try {
			string resource_path = Glb.Wk.game_system.get_data_bundle_name(name);
			if ( resource_path != null ) {
				bundle = AssetBundle.LoadFromFile( resource_path );
				res = bundle.LoadAsset(name) as TextAsset;
			} else {
				res = Resources.Load(name) as TextAsset;
			}
			
			// A missing asset leaves res null, so this throws, is caught, and null is returned.
			Stream s = new MemoryStream( res.bytes );
			reader = new BinaryReader(s);
			rt_buf = reader.ReadBytes( (int)reader.BaseStream.Length );
			s.Close();
			s.Dispose();
			s = null;
		}
		catch( System.Exception e ) {
			err_msg = e.ToString();
		}finally {
			if ( bundle != null ) {
				bundle.Unload( false );
			}
			if( reader != null ) {
				reader.Close();
				reader = null;
			}
			if( stream != null ) {
				stream.Close();
				stream.Dispose();
				stream = null;
			}
			res = null;
		}
		GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示
		return rt_buf;
	}
	/********************************************************************/
	/*		ファイル読み込み( 仮格納バッファ :buf は十分な容量必要 )	*/
	/********************************************************************/
	public static int fread( string name , byte[] buf ) {
		MemoryStream memstream_ = null;
		TextAsset res = null;
		AssetBundle bundle = null;
		int rd_sz;
		int flen = 0;
		int rt = 0;
		int wp = name.IndexOf(".");
		if( wp == (-1) ) {
			name = name + ".bin";
		}
		//_BaseName取得
		wp = name.IndexOf(".");
		name = name.Substring(0,wp);
		try {
			string resource_path = Glb.Wk.game_system.get_data_bundle_name(name);
			if ( resource_path != null ) {
				bundle = AssetBundle.LoadFromFile( resource_path );
				res = bundle.LoadAsset(name) as TextAsset;
			} else {
				res = Resources.Load(name) as TextAsset;
			}
			flen = res.bytes.Length;

			memstream_ = new MemoryStream( res.bytes );
			
			// Copies until every asset byte is in buf; a buf too short makes Read throw, returning
			// 0.
			while( 0 < flen ) {
				rd_sz = memstream_.Read( buf , rt , flen );
				rt   += rd_sz;
				flen -= rd_sz;
			}
		}
		catch( System.Exception e ) {
			rt = 0;
			err_msg = e.ToString();
		}finally {
			if ( bundle != null ) {
				bundle.Unload( false );
			}
			if( memstream_ != null ) {
				memstream_.Close();
				memstream_.Dispose();
				memstream_ = null;
			}
			res = null;
		}
		GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示
		return rt;
	}
	/********************************************************************/
	/*		ファイル読み込み( 仮格納バッファ :buf は十分な容量必要 )	*/
	/********************************************************************/
	public static int fread( string name , byte[] buf , int st , int size ) {
		MemoryStream memstream_ = null;
		TextAsset res = null;
		AssetBundle bundle = null;
		int rd_sz;
		int flen;
		// rt starts at st, so the result is an end offset: with st 100, a 50-byte asset and size
		// 80, one Read copies 50 bytes and 150 is returned.
		int rt = st;
		int wp = name.IndexOf(".");
		if( wp == (-1) ) {
			name = name + ".bin";
		}
		//_BaseName取得
		wp = name.IndexOf(".");
		name = name.Substring(0,wp);
		try {
			string resource_path = Glb.Wk.game_system.get_data_bundle_name(name);
			if ( resource_path != null ) {
				bundle = AssetBundle.LoadFromFile( resource_path );
				res = bundle.LoadAsset(name) as TextAsset;
			} else {
				res = Resources.Load(name) as TextAsset;
			}
			flen = res.bytes.Length;
			memstream_ = new MemoryStream( res.bytes );

			// Reading always begins at the asset's first byte and stops after size bytes or at the
			// asset's end.
			while( 0 < size && 0 < flen ) {
				rd_sz = memstream_.Read( buf , rt , size );
				rt   += rd_sz;
				flen -= rd_sz;
				size -= rd_sz;
			}
		}
		catch( System.Exception e ) {
			// On error the result is 0, not st.
			rt = 0;
			err_msg = e.ToString();
		}finally {
			if ( bundle != null ) {
				bundle.Unload( false );
			}
			if( memstream_ != null ) {
				memstream_.Close();
				memstream_.Dispose();
				memstream_ = null;
			}
			res = null;
		}
		GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示
		return rt;
	}
}
