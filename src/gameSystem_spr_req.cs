/*
 * Routes the game's drawing, random-number, record-file and texture requests to lower-level draw
 * and texture routines. Most drawing wrappers work in one order: double the coordinates when
 * draw_pos_bai_flg is set (and cut sizes when draw_cut_bai_flg is set), add the shared 2D offset,
 * then call the primitive, so the offset itself is never doubled. Textures live in numbered slots
 * of shared_data.all_img, where -1 means empty. Loaders free a slot before refilling it and fill
 * the all_idx/all_ptn pattern tables, which draw_ptn_sub2 later reads to find an image and its cut
 * rectangle. Random numbers come from four-word xorshift-style states held on GameLib, and records
 * are written and read as whole files under mem_path with up to five attempts.
 */
using System;
using System.IO;
using Slb;
using UnityEngine;

public partial class gameSystem
{



	/// <summary>
	/// Prefix string that NumKeta's left-aligned path puts before the number, before cutting the
	/// result down to the requested width.
	/// </summary>
	public string nums;


	/// <summary>
	/// Texture names indexed by font slot. image_set_tbl and FontReq use this table when japan is
	/// set and e_texture_tbl otherwise.
	/// </summary>
	private string[] texture_tbl = { "systex_00", "systex_01", "systex_02", "systex_03", "systex_04", "systex_05", "systex_06", "systex_07", "systex_08", "systex_09", "systex_10", "systex_11", "systex_12" };

	private string[] e_texture_tbl = { "systex_00", "systex_01", "systex_02", "systex_03", "systex_04", "systex_05", "systex_06", "systex_07", "systex_08", "systex_09", "systex_10", "systex_11", "systex_12" };


	/// <summary>
	/// Per-width addend used by NumKeta's right-aligned path. It must have an entry for every width
	/// passed in, after the width is reduced modulo 10.
	/// </summary>
	public static int[] num_keta_tbl;

	/// <summary>
	/// Doubles the position when draw_pos_bai_flg is set and only then adds the 2D offset, so the
	/// offset stays at screen scale. For example, x=10 with the flag set and an offset of 4 draws
	/// at 24.
	/// </summary>
	private void _drawString(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	/// <summary>
	/// Same scaling and offset as _drawString, applied before the centred draw.
	/// </summary>
	private void drawStringCenter(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str, x, y);
	}

	private void _drawStringRight(string str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawStringRight(str, x, y);
	}

	/// <summary>
	/// Bit 8 of type selects a shadowed draw. A copy in shadow_col, one pixel right and down, goes
	/// first so that the main text in shared_data.now_col overlays it, and both are moved down by
	/// app.fonty. Without the bit, the text is drawn once at the given position.
	/// </summary>
	private void drawStringRight_sub(GameLib app, string str, int x, int y, int type)
	{
		if ((type & 8) != 0)
		{
			_setColor(app.shadow_col);
			_drawStringRight(str, x + 1, y + 1 + app.fonty);
			__setColor(app, shared_data.now_col);
			_drawStringRight(str, x, y + app.fonty);
		}
		else
		{
			_drawStringRight(str, x, y);
		}
	}

	/// <summary>
	/// Advances random state slot 0 with a xorshift-style step and returns the new fourth word
	/// masked to a non-negative int. The 0xFFFFFFFF, 0x1FFF and 0xFFFFFF masks keep each shift
	/// within 32 bits inside the 64-bit longs.
	/// </summary>
	private int srnd(GameLib app)
	{
		long t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFFL);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		// & binds tighter than ^, so this computes w ^ ((w >> 19) & 0x1FFF) ^ t ^ ((t >> 8) &
		// 0xFFFFFF).
		app.srnd_w[0] = app.srnd_w[0] ^ (app.srnd_w[0] >> 19) & 0x1FFF ^ (t ^ ((t >> 8) & 0xFFFFFF));
		return (int)(app.srnd_w[0] & 0x7FFFFFFF);
	}

	/// <summary>
	/// Same step as srnd on slot 0, but returns the new fourth word modulo max. max must be
	/// non-zero, or the % throws.
	/// </summary>
	private int srnd_i(GameLib app, long max)
	{
		long t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFFL);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = app.srnd_w[0] ^ (app.srnd_w[0] >> 19) & 0x1FFF ^ (t ^ ((t >> 8) & 0xFFFFFF));
		return (int)(app.srnd_w[0] % max);
	}

	/// <summary>
	/// Copies slot 0's four state words into ret[0..3], so ret needs at least four elements. The
	/// four-word set_seed overload can put them back.
	/// </summary>
	private void get_seed(GameLib app, long[] ret)
	{
		ret[0] = app.srnd_x[0];
		ret[1] = app.srnd_y[0];
		ret[2] = app.srnd_z[0];
		ret[3] = app.srnd_w[0];
	}

	/// <summary>
	/// Seeds slot idx from one int. Each word is built from the previous one: xor it with itself
	/// shifted right by 30, multiply by 1812433253, mask to 32 bits, and add 0, 1, 2 or 3 in turn.
	/// An idx past the state arrays is ignored.
	/// </summary>
	private void set_seed(GameLib app, int idx, int seed)
	{
		if (idx >= app.srnd_x.Length)
		{
			return;
		}
		app.srnd_x[idx] = 1812433253L * (seed ^ (seed >> 30)) & 0xFFFFFFFFu;
		app.srnd_y[idx] = (1812433253L * (app.srnd_x[idx] ^ (app.srnd_x[idx] >> 30)) & 0xFFFFFFFFu) + 1;
		app.srnd_z[idx] = (1812433253L * (app.srnd_y[idx] ^ (app.srnd_y[idx] >> 30)) & 0xFFFFFFFFu) + 2;
		app.srnd_w[idx] = (1812433253L * (app.srnd_z[idx] ^ (app.srnd_z[idx] >> 30)) & 0xFFFFFFFFu) + 3;
	}

	/// <summary>
	/// Restores a slot's four state words exactly as given, for example from get_seed. An
	/// out-of-range idx is ignored.
	/// </summary>
	private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
	{
		if (idx >= app.srnd_x.Length)
		{
			return;
		}
		app.srnd_x[idx] = seed_x;
		app.srnd_y[idx] = seed_y;
		app.srnd_z[idx] = seed_z;
		app.srnd_w[idx] = seed_w;
	}

	/// <summary>
	/// Slot-indexed version of srnd_i. An out-of-range idx returns 0 without advancing anything.
	/// After every step, slot 1 is also written back into app.sys_save, so its sequence is kept
	/// with that save data.
	/// </summary>
	private int srnd_i(GameLib app, int idx, long max)
	{
		if (idx >= app.srnd_x.Length)
		{
			return 0;
		}
		long t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xFFFFFFFFL);
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = app.srnd_w[idx];
		app.srnd_w[idx] = app.srnd_w[idx] ^ (app.srnd_w[idx] >> 19) & 0x1FFF ^ (t ^ ((t >> 8) & 0xFFFFFF));
		if (idx == 1)
		{
			// The four words go into consecutive 4-byte fields at offsets 110, 114, 118 and 122,
			// each cut to its low 32 bits.
			bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xFFFFFFFFu), 4);
			bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xFFFFFFFFu), 4);
			bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xFFFFFFFFu), 4);
			bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xFFFFFFFFu), 4);
		}
		return (int)(app.srnd_w[idx] % max);
	}

	/// <summary>
	/// Stops the BGM channel and sets shared_data.bgm_no to -1.
	/// </summary>
	private void bgm_stop(GameLib app)
	{
		SndDrv.se_stop(AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
	}

	private int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	private int get_sqrt(GameLib app, long r)
	{
		return get_sqrt(r);
	}

	/// <summary>
	/// Copies size sbytes from sbuf starting at sofs to dbuf starting at dofs, one by one. Only the
	/// normal array bounds checks apply.
	/// </summary>
	private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
	{
		int dst = dofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			dbuf[dst++] = sbuf[i];
		}
	}

	/// <summary>
	/// Packs size shorts into 2*size bytes, low byte first. For example, 0x1234 becomes 0x34 then
	/// 0x12 at bofs and bofs+1.
	/// </summary>
	private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
	{
		int dst = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			bbuf[dst++] = (sbyte)(sbuf[i] & 0xFF);
			bbuf[dst++] = (sbyte)((sbuf[i] >> 8) & 0xFF);
		}
	}

	/// <summary>
	/// Reverse of data_move_short2byte: reads two bytes per short, low byte first. C# evaluates the
	/// left src++ first, so the bytes 0x34, 0x12 give 0x34 + 0x12*256 = 0x1234.
	/// </summary>
	private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
	{
		int src = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			sbuf[i] = (short)((bbuf[src++] & 0xFF) + (bbuf[src++] & 0xFF) * 256);
		}
	}

	/// <summary>
	/// Writes the first len bytes of data to mem_path + name, replacing any existing file. Up to
	/// five attempts are made and any exception counts as a failure. After five failures it returns
	/// -1, otherwise len.
	/// </summary>
	public int setRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] buf = new byte[len];
		int retry;
		string path = name;
		// Buffer.BlockCopy copies raw bytes, so each sbyte keeps its bit pattern in the byte
		// array.
		Buffer.BlockCopy(data, 0, buf, 0, len);
		retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				using FileStream fileStream = new FileStream(mem_path + path, FileMode.Create, FileAccess.Write);
				fileStream.Write(buf, 0, len);
			}
			catch (Exception)
			{
				failed = 1;
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		return len;
	}

	/// <summary>
	/// Reads the whole file mem_path + name, retrying up to five times. It then copies at most len
	/// bytes into data and returns the count copied, or -1 if every attempt threw. A 10-byte file
	/// with len 32 returns 10.
	/// </summary>
	public int getRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] buf = null;
		string path = name;
		int retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				using FileStream fileStream = new FileStream(mem_path + path, FileMode.Open, FileAccess.Read);
				int remain = (int)fileStream.Length;
				if (buf != null)
				{
					buf = null;
				}
				buf = new byte[remain];
				int pos = 0;
				// Read may return fewer bytes than asked for, so the loop keeps reading until the
				// file's length has been consumed.
				while (remain > 0)
				{
					int read = fileStream.Read(buf, pos, remain);
					pos += read;
					remain -= read;
				}
			}
			catch (Exception)
			{
				failed = 1;
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		if (len > buf.Length)
		{
			len = buf.Length;
		}
		Buffer.BlockCopy(buf, 0, data, 0, len);
		return len;
	}

	/// <summary>
	/// Same write as setRecordName, with the file name built from the record number; num 3 gives
	/// savedata3 under mem_path.
	/// </summary>
	private int setRecord(GameLib app, int num, sbyte[] data, int len)
	{
		byte[] buf = new byte[len];
		int retry;
		string path = $"savedata{num}";
		Buffer.BlockCopy(data, 0, buf, 0, len);
		retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				using FileStream fileStream = new FileStream(mem_path + path, FileMode.Create, FileAccess.Write);
				fileStream.Write(buf, 0, len);
			}
			catch (Exception)
			{
				failed = 1;
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		return len;
	}

	/// <summary>
	/// Counterpart of setRecord: reads savedata{num} the same way as getRecordName and copies
	/// min(len, file length) bytes.
	/// </summary>
	private int getRecord(GameLib app, int num, sbyte[] data, int len)
	{
		byte[] buf = null;
		string path = $"savedata{num}";
		int retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				using FileStream fileStream = new FileStream(mem_path + path, FileMode.Open, FileAccess.Read);
				int remain = (int)fileStream.Length;
				if (buf != null)
				{
					buf = null;
				}
				buf = new byte[remain];
				int pos = 0;
				while (remain > 0)
				{
					int read = fileStream.Read(buf, pos, remain);
					pos += read;
					remain -= read;
				}
			}
			catch (Exception)
			{
				failed = 1;
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		if (len > buf.Length)
		{
			len = buf.Length;
		}
		Buffer.BlockCopy(buf, 0, data, 0, len);
		return len;
	}

	private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
	{
		return 0;
	}

	/// <summary>
	/// Draws the rectangle (wx, wy, szx, szy) of texture tex_idx at (x, y) in white at full alpha.
	/// The position gets the 2D offset plus offwidth/offheight only when mode is non-zero; with
	/// mode 0 the scaled coordinates are used as they are. A tex_idx of -1 draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color col = new Color(1f, 1f, 1f, 1f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, col, col, col, col, 0, 0);
		}
	}

	/// <summary>
	/// Unlike the string wrappers, the doubling here also covers the width and height.
	/// </summary>
	private void _drawRect(int x, int y, int sx, int sy)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, sx, sy);
	}

	/// <summary>
	/// Releases texture slot num if it is loaded. PNG-loaded slots (img_load_type 1) go through
	/// deleteTexture2, others through deleteTexture. The slot is then marked -1, its load type is
	/// reset and GSYS.res_unload_req_flg is raised.
	/// </summary>
	private void Iimage_free(int num)
	{
		if (shared_data.all_img[num] != -1)
		{
			if (img_load_type[num] == 1)
			{
				deleteTexture2(shared_data.all_img[num]);
			}
			else
			{
				deleteTexture(shared_data.all_img[num]);
			}
			shared_data.all_img[num] = -1;
			img_load_type[num] = 0;
			GSYS.res_unload_req_flg = 1;
		}
	}

	private void spr_req_font_set(int no)
	{
	}

	private void set_tex_pofs(float _pofs)
	{
		pofs = _pofs;
	}

	private void tex_req_start(int num)
	{
	}

	private void tex_req_end()
	{
	}

	private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
	{
	}

	/// <summary>
	/// Replaces slot imgIdx with a texture built from the first size bytes of buf and returns the
	/// handle stored in all_img. img_load_type is not set here, so it keeps whatever Iimage_free
	/// left.
	/// </summary>
	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		Iimage_free(imgIdx);
		byte[] bytes = new byte[size];
		Buffer.BlockCopy(buf, 0, bytes, 0, size);
		shared_data.all_img[imgIdx] = makeTexture(imgIdx, bytes, 1);
		return shared_data.all_img[imgIdx];
	}

	/// <summary>
	/// Returns 0 for the empty handle -1 instead of querying the texture.
	/// </summary>
	private int Iget_image_width(int no)
	{
		if (no == -1)
		{
			return 0;
		}
		return tex_getWidth(no);
	}

	private int Iget_image_height(int no)
	{
		if (no == -1)
		{
			return 0;
		}
		return tex_getHeight(no);
	}

	/// <summary>
	/// Draws texture handle no in white at full alpha, with zoom given in percent; zoomx 150
	/// becomes a scale of 1.5. A cutx of -1 means the whole texture: the cut starts at 0,0 and its
	/// size is read from the texture. Handle -1 draws nothing.
	/// </summary>
	private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		Color col = new Color(1f, 1f, 1f, 1f);
		drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, 0f, 0, 0, col, col, col, col, 0, shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Tinted variant of SprReq. rgb_alpha scales all three colour channels equally and alpha sets
	/// opacity, both as percentages where 100 keeps the default 1.0; rgb_alpha 50 gives grey 0.5.
	/// turn is passed with the pivot at the centre of the cut (sizex/2, sizey/2), taken after any
	/// doubling.
	/// </summary>
	private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float alphaVal = 1f;
		float red = 1f;
		float green = 1f;
		float blue = 1f;
		if (rgb_alpha != 100)
		{
			float bright = (float)rgb_alpha / 100f;
			red = bright;
			green = bright;
			blue = bright;
		}
		if (alpha != 100)
		{
			alphaVal = (float)alpha / 100f;
		}
		// flg 4096 is passed on as 16. flg 8192 darkens the tint to 0.3 and is passed unchanged.
		// Any other value is sent as 0.
		if (flg == 4096)
		{
			flg = 16;
		}
		else if (flg == 8192)
		{
			float dark = 0.3f;
			red = dark;
			green = dark;
			blue = dark;
		}
		else
		{
			flg = 0;
		}
		Color col = new Color(red, green, blue, alphaVal);
		drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Float-zoom variant of SprReqSub: zoomx and zoomy are used directly as scale factors, so 1.5
	/// means 150%.
	/// </summary>
	private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float alphaVal = 1f;
		float red = 1f;
		float green = 1f;
		float blue = 1f;
		if (rgb_alpha != 100)
		{
			float bright = (float)rgb_alpha / 100f;
			red = bright;
			green = bright;
			blue = bright;
		}
		// Here the flag handling is chained after the alpha test. When alpha is not 100, flg goes
		// to drawImage as given and the 8192 darkening is not applied.
		if (alpha != 100)
		{
			alphaVal = (float)alpha / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else if (flg == 8192)
		{
			float dark = 0.3f;
			red = dark;
			green = dark;
			blue = dark;
		}
		else
		{
			flg = 0;
		}
		Color col = new Color(red, green, blue, alphaVal);
		drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Tints with a packed 0xRRGGBB value, dividing each channel by 255; 0xFF8000 gives red 1.0,
	/// green about 0.5 and blue 0. Only the 4096 flag is mapped. Other flags become 0, except that
	/// when alpha is not 100, flg is passed as given.
	/// </summary>
	private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float alphaVal = 1f;
		float red = (float)(rgb >> 16 & 0xFF) / 255f;
		float green = (float)(rgb >> 8 & 0xFF) / 255f;
		float blue = (float)(rgb & 0xFF) / 255f;
		if (alpha != 100)
		{
			alphaVal = (float)alpha / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else
		{
			flg = 0;
		}
		Color col = new Color(red, green, blue, alphaVal);
		drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Gradient variant. col, built from rgb_alpha and alpha, goes to the first two corner colour
	/// arguments of drawImage; col2, built from rgb_alpha2 and alpha2, goes to the last two. alpha2
	/// is read only when alpha is not 100; otherwise both ends stay opaque.
	/// </summary>
	private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (no == -1)
		{
			return;
		}
		if (cutx == -1)
		{
			cutx = 0;
			cuty = 0;
			sizex = tex_getWidth(no);
			sizey = tex_getHeight(no);
		}
		if (draw_cut_bai_flg != 0)
		{
			cutx *= 2;
			cuty *= 2;
			sizex *= 2;
			sizey *= 2;
			cenx *= 2;
			ceny *= 2;
		}
		float alphaTop = 1f;
		float alphaBottom = 1f;
		float topRed = 1f;
		float topGreen = 1f;
		float topBlue = 1f;
		float bottomRed = 1f;
		float bottomGreen = 1f;
		float bottomBlue = 1f;
		if (rgb_alpha != 100)
		{
			float bright = (float)rgb_alpha / 100f;
			topRed = bright;
			topGreen = bright;
			topBlue = bright;
		}
		if (rgb_alpha2 != 100)
		{
			float bright2 = (float)rgb_alpha2 / 100f;
			bottomRed = bright2;
			bottomGreen = bright2;
			bottomBlue = bright2;
		}
		if (alpha != 100)
		{
			alphaTop = (float)alpha / 100f;
			alphaBottom = (float)alpha2 / 100f;
		}
		else if (flg == 4096)
		{
			flg = 16;
		}
		else if (flg == 8192)
		{
			float dark = 0.3f;
			bottomBlue = dark;
			bottomGreen = dark;
			bottomRed = dark;
			topBlue = dark;
			topGreen = dark;
			topRed = dark;
		}
		else
		{
			flg = 0;
		}
		Color col = new Color(topRed, topGreen, topBlue, alphaTop);
		Color col2 = new Color(bottomRed, bottomGreen, bottomBlue, alphaBottom);
		drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, turn, sizex / 2, sizey / 2, col, col, col2, col2, flg, shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Draws a cut of the texture in slot num, which is an all_img index rather than a handle. The
	/// low two bits of gameLibWork.trans_mode give a rotation of 0, 90, 180 or 270 degrees, and any
	/// non-zero rotation pivots on the centre of the cut. chr_draw_scale_half_flg 1 halves the
	/// scale and 2 gives 0.3.
	/// </summary>
	private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
	{
		int rot = 0;
		int cenx;
		int ceny;
		float scale = 1f;
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			px *= 2;
			py *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		cenx = (ceny = 0);
		rot = gameLibWork.trans_mode & 3;
		if (rot != 0)
		{
			rot *= 90;
			cenx = sx / 2;
			ceny = sy / 2;
		}
		if (shared_data.all_img[num] != -1)
		{
			Color col = new Color(1f, 1f, 1f, 1f);
			if (chr_draw_scale_half_flg != 0)
			{
				scale = 0.5f;
				if (chr_draw_scale_half_flg == 2)
				{
					scale = 0.3f;
				}
			}
			drawImage(shared_data.all_img[num], x, y, px, py, sx, sy, scale, scale, rot, cenx, ceny, col, col, col, col, 0, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Loads texture slot imgIdx from file and registers its patterns. Each pattern takes 4 shorts
	/// of ptnTbl (6 when cen_flg is set, of which only the first 4 are kept). It is stored as one
	/// all_idx entry pointing at imgIdx plus four all_ptn shorts from ptnIdx*4 on. For example,
	/// cen_flg 1 with 12 shorts fills patterns ptnIdx and ptnIdx+1 from shorts 0-3 and 6-9. Any
	/// exception is caught and discarded.
	/// </summary>
	private void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		try
		{
			Iimage_free(imgIdx);
			byte[] data = sysFile.fread_buff(file, out var len, japan);
			if (len > 0)
			{
				shared_data.all_img[imgIdx] = makeTexture(imgIdx, data, 1);
				// Patterns are registered only when the texture loaded and a start index below
				// 1481 was given. The check covers the start index only.
				if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1481)
				{
					int idxPos = ptnIdx;
					int ptnPos = ptnIdx * 4;
					int count = ptnTbl.Length;
					for (int i = 0; i < count; i++)
					{
						if (cen_flg != 0)
						{
							if (i % 6 == 0)
							{
								app.all_idx[idxPos++] = (sbyte)imgIdx;
							}
							if (i % 6 < 4)
							{
								app.all_ptn[ptnPos++] = ptnTbl[i];
							}
						}
						else
						{
							if (i % 4 == 0)
							{
								app.all_idx[idxPos++] = (sbyte)imgIdx;
							}
							app.all_ptn[ptnPos++] = ptnTbl[i];
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// PNG version of java_image_ptn_set_file, with the same pattern registration. When japan is
	/// false, a name starting with "set" is first tried with an "e" prefix (setX becomes esetX). If
	/// that returns -1, it falls back to the plain name.
	/// </summary>
	private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		try
		{
			Iimage_free(imgIdx);
			if (!japan)
			{
				if (file.IndexOf("set") == 0)
				{
					string name = "e" + file;
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, name, 1);
					if (shared_data.all_img[imgIdx] == -1)
					{
						shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
					}
				}
				else
				{
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
				}
			}
			else
			{
				shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
			}
			// Recorded as PNG-loaded, so Iimage_free releases this slot with deleteTexture2.
			img_load_type[imgIdx] = 1;
			if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1481)
			{
				int idxPos = ptnIdx;
				int ptnPos = ptnIdx * 4;
				int count = ptnTbl.Length;
				for (int i = 0; i < count; i++)
				{
					if (cen_flg != 0)
					{
						if (i % 6 == 0)
						{
							app.all_idx[idxPos++] = (sbyte)imgIdx;
						}
						if (i % 6 < 4)
						{
							app.all_ptn[ptnPos++] = ptnTbl[i];
						}
					}
					else
					{
						if (i % 4 == 0)
						{
							app.all_idx[idxPos++] = (sbyte)imgIdx;
						}
						app.all_ptn[ptnPos++] = ptnTbl[i];
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	public string get_data_bundle_name(string fname)
	{
		return null;
	}

	/// <summary>
	/// Builds data00.bin ({1:D2} pads the number to two digits) under sdcard_path when storage_mode
	/// is 1, otherwise under mem_path.
	/// </summary>
	public string get_bgm_bundle_name()
	{
		string fileName = string.Format("{0}{1:D2}.bin", "data", 0);
		string dir = ((storage_mode != 1) ? mem_path : sdcard_path);
		return dir + fileName;
	}

	/// <summary>
	/// Same rule as get_bgm_bundle_name, for data15.bin.
	/// </summary>
	public string get_bvoice_bundle_name()
	{
		string fileName = string.Format("{0}{1:D2}.bin", "data", 15);
		string dir = ((storage_mode != 1) ? mem_path : sdcard_path);
		return dir + fileName;
	}

	private void vib_set()
	{
		gameLibWork.vib_cnt = 1;
	}

	private bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}

	private void drawAtPointMapBuff_Write_id_end()
	{
	}

	private void SprReqSort(int st, int ed)
	{
	}

	private void SprReqTrans(int st, int ed, int mode)
	{
	}

	/// <summary>
	/// Pads str with spaces to keta characters. A keta of 10 or more means pad on the right to
	/// width keta % 10, so "ab" with 4 gives "  ab" and with 14 gives "ab  ". Longer strings are
	/// returned unchanged.
	/// </summary>
	private string StrKeta(GameLib app, string str, int keta)
	{
		int padRight = 0;
		if (keta >= 10)
		{
			padRight = 1;
			keta %= 10;
		}
		for (int i = str.Length; i < keta; i++)
		{
			str = ((padRight == 0) ? (" " + str) : (str + " "));
		}
		return str;
	}

	/// <summary>
	/// Formats num to width keta; a keta of 10 or more selects the left-aligned path at width keta
	/// % 10. The right-aligned path adds num_keta_tbl[keta] and drops the first character. For a
	/// negative number it first reduces the width by one for the sign, then replaces that first
	/// character with "-". The left-aligned path prefixes nums and keeps the text from index 9 -
	/// keta on.
	/// </summary>
	private string NumKeta(GameLib app, int num, int keta)
	{
		int leftAlign = 0;
		if (keta >= 10)
		{
			leftAlign = 1;
			keta %= 10;
		}
		string result;
		if (leftAlign == 0)
		{
			if (num < 0)
			{
				num *= -1;
				keta--;
				result = string.Empty + (num + num_keta_tbl[keta]);
				result = "-" + result.Substring(1);
			}
			else
			{
				result = string.Empty + (num + num_keta_tbl[keta]);
				// With width 0 the sum is returned whole.
				if (keta != 0)
				{
					result = result.Substring(1);
				}
			}
		}
		else
		{
			if (num < 0)
			{
				keta--;
			}
			result = nums + num;
			result = result.Substring(9 - keta);
		}
		return result;
	}

	private void key_make(GameLib app)
	{
	}

	private void drawString(string str, int x, int y, int pri, int buff_mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	/// <summary>
	/// Loads system texture idx into sys_tex_font[idx] from the current language's name table,
	/// using texture slot 70 + idx.
	/// </summary>
	public void image_set_tbl(int idx)
	{
		string name;
		if (japan)
		{
			name = texture_tbl[idx];
		}
		else
		{
			name = e_texture_tbl[idx];
		}
		shared_data.sys_tex_font[idx] = makeTexture_png(70 + idx, name, 1);
	}

	/// <summary>
	/// Loads entries 0 to 10 of the name table; app_image_delate frees the same 11 entries.
	/// </summary>
	private void app_image_load()
	{
		for (int i = 0; i < 11; i++)
		{
			image_set_tbl(i);
		}
	}

	/// <summary>
	/// Each freed entry is set to -1 and the resource-unload flag is raised.
	/// </summary>
	private void app_image_delate(GameLib app)
	{
		for (int i = 0; i < 11; i++)
		{
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}

	/// <summary>
	/// Finds the first free tex_tbl entry in slots 70..197, builds the named font texture there and
	/// returns its handle. Returns -1 when all 128 slots are taken.
	/// </summary>
	private int FontReq(int idx)
	{
		int result = -1;
		int slot;
		for (slot = 70; slot < 198 && !(tex_tbl[slot] == null); slot++)
		{
		}
		if (slot < 198)
		{
			if (japan)
			{
				result = makeTexture(slot, texture_tbl[idx], 1);
			}
			else
			{
				result = makeTexture(slot, e_texture_tbl[idx], 1);
			}
		}
		return result;
	}

	private void FontFree(int no)
	{
		deleteTexture(no);
	}

	/// <summary>
	/// Draws pattern img_idx through draw_ptn_sub2, with size as the zoom percent on both axes and
	/// ang as the rotation. alpha_flg 1 sets alpha to KEY_DIR_ANA_ALL; 2 sends flag 4096, which
	/// SprReqSub turns into 16. hanten sets sprite_hanten_flg only for this draw and afterwards
	/// resets it to 0, not to its previous value.
	/// </summary>
	private void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int alpha = 100;
		int flg = 0;
		if (alpha_flg == 1)
		{
			alpha = KEY_DIR_ANA_ALL;
		}
		if (alpha_flg == 2)
		{
			flg = 4096;
		}
		if (hanten != 0)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, alpha, 100, 0, 0, 0, 0, ang, pri);
		if (hanten != 0)
		{
			shared_data.sprite_hanten_flg = 0;
		}
	}

	/// <summary>
	/// Looks up pattern ptn as registered by java_image_ptn_set_file(_png). all_idx[ptn] gives the
	/// image slot, and all_ptn[ptn*4..ptn*4+3] gives its cut x, y, width and height, each adjusted
	/// by ofx, ofy, ofw and ofh. Nothing is drawn if that slot is empty.
	/// </summary>
	private void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int img = _p_app.all_idx[ptn];
		if (shared_data.all_img[img] != -1)
		{
			int pos = ptn * 4;
			int scale = 1;
			int cutx = _p_app.all_ptn[pos] + ofx;
			int cuty = _p_app.all_ptn[pos + 1] + ofy;
			int sizex = _p_app.all_ptn[pos + 2] + ofw;
			int sizey = _p_app.all_ptn[pos + 3] + ofh;
			SprReqSub(shared_data.all_img[img], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx * scale, zoomy * scale, deg, pri, flg, alpha, rgb_alpha);
		}
	}

	/// <summary>
	/// Float-zoom counterpart of draw_ptn_sub2, drawing through SprReqSubF.
	/// </summary>
	private void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int img = _p_app.all_idx[ptn];
		if (shared_data.all_img[img] != -1)
		{
			int pos = ptn * 4;
			int cutx = _p_app.all_ptn[pos] + ofx;
			int cuty = _p_app.all_ptn[pos + 1] + ofy;
			int sizex = _p_app.all_ptn[pos + 2] + ofw;
			int sizey = _p_app.all_ptn[pos + 3] + ofh;
			SprReqSubF(shared_data.all_img[img], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
		}
	}

	/// <summary>
	/// Float overload: scales and offsets in float, then truncates each value toward zero with
	/// (int) before the final drawRect call, so 10.7 becomes 10.
	/// </summary>
	private void drawRect(float x, float y, float w, float h)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2f;
			y *= 2f;
			w *= 2f;
			h *= 2f;
		}
		x += (float)shared_data.sys_2d_ofs_x;
		y += (float)shared_data.sys_2d_ofs_y;
		drawRect((int)x, (int)y, (int)w, (int)h);
	}

	/// <summary>
	/// Reads a little-endian 16-bit value at pos; the bytes 0x34, 0x12 give 0x1234. Values above
	/// 0x7FFF wrap to negative in the short cast.
	/// </summary>
	private short get_s_data_buff(byte[] buff, int pos)
	{
		return (short)((buff[pos] & 0xFF) + (buff[pos + 1] << 8));
	}

	/// <summary>
	/// Writes the low 16 bits of data at pos, low byte first; higher bits are dropped.
	/// </summary>
	private void set_s_data_buff(int data, byte[] buff, int pos)
	{
		for (int i = 0; i < 2; i++)
		{
			buff[pos + i] = (byte)((data >> i * 8) & 0xFF);
		}
	}
}
