using System;
using System.IO;

/// <summary>
/// Save records. Record N is the file mem_path + "savedata" + N, written and read by setRecord /
/// getRecord (gameSystem_spr_req.cs). Records in use: 0 = sys_save (356 bytes), 2..5 and 7..8 = game
/// slots (19000 bytes: 7000 flag bytes, then 6000 shorts), 6 = kakin_hensu (20 shorts).
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Opens the record store: makes sure the save folder mem_path exists. When it cannot be made,
	/// shared_data.err_code is set and the boot stops there.
	/// </summary>
	private void _initRecordStore(GameLib app)
	{
		shared_data.err_code = 0;
		try
		{
			if (!Directory.Exists(mem_path))
			{
				Directory.CreateDirectory(mem_path);
			}
		}
		catch (Exception)
		{
			shared_data.err_code = 1;
		}
	}

	/// <summary>
	/// Writes size bytes of buf, from buf[ofs], as record idx. Returns the size written, or -1.
	/// </summary>
	private int data_idx_save(GameLib app, sbyte[] buf, int idx, int ofs, int size)
	{
		sbyte[] data = buf;
		if (ofs != 0)
		{
			data = new sbyte[size];
			Buffer.BlockCopy(buf, ofs, data, 0, size);
		}
		return setRecord(app, idx, data, size);
	}

	/// <summary>
	/// Reads up to size bytes of record idx into buf from index 0. Returns the count read (0 for an
	/// empty record), or -1 when the record does not exist.
	/// </summary>
	private int data_idx_load(GameLib app, sbyte[] buf, int idx, int size)
	{
		return getRecord(app, idx, buf, size);
	}

	/// <summary>
	/// Writes count shorts of buf, from buf[ofs], as record idx (two bytes each, low byte first).
	/// Returns the byte count written, or -1.
	/// </summary>
	private int data_idx_save_short(GameLib app, short[] buf, int idx, int ofs, int count)
	{
		sbyte[] data = new sbyte[count * 2];
		data_move_short2byte(data, buf, 0, ofs, count);
		return setRecord(app, idx, data, count * 2);
	}

	/// <summary>
	/// Reads up to size bytes of record idx into buf as shorts (low byte first) from index 0.
	/// Returns the byte count read, or -1 when the record does not exist.
	/// </summary>
	private int data_idx_load_short(GameLib app, short[] buf, int idx, int size)
	{
		sbyte[] data = new sbyte[size];
		int ret = getRecord(app, idx, data, size);
		if (ret > 0)
		{
			data_move_byte2short(buf, data, 0, 0, ret / 2);
		}
		return ret;
	}
}
