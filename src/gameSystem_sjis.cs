using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// Shift_JIS code to Unicode character, filled by sjis_tbl_set from the "sjis" resource and read
	/// by sjis_to_unicode. Allocated here so it exists before game_sys_init runs sjis_tbl_set.
	/// </summary>
	Dictionary<int, char> uni = new Dictionary<int, char>();
}
