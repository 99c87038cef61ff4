// Generated tables of the new-game data (game_data_init and the level tables it reads).
public partial class gameSystem
{
	//[level 0..98] {hp, sp, atk, def, spd, mgc}: level 1 matches the weakest enemy row
	//(emy_stat_tbl[0]), each level adds what lv_base_data_get adds past level 98 (50, 7, 2, 2, 2, 2)
	private static short[][] make_lv_stat_tbl( int num ) {
		short[][] tbl = new short[num][];
		for ( int lv = 0; lv < num; lv++ ) {
			tbl[lv] = new short[] { (short)( 100 + lv * 50 ), (short)( 20 + lv * 7 ), (short)( 120 + lv * 2 ), (short)( 80 + lv * 2 ), (short)( 80 + lv * 2 ), (short)( 120 + lv * 2 ) };
		}
		return tbl;
	}

	//[companion][column]: every companion alike; column 6 stars = 1, column 15 starting level = 1
	//(game_data_init stores it minus 1), columns 16 and 18 growth rank 2 (100%), the rest 0
	private static short[][] make_otomon_para_tbl( int rows, int cols ) {
		short[][] tbl = new short[rows][];
		for ( int i = 0; i < rows; i++ ) {
			tbl[i] = new short[cols];
			tbl[i][6] = 1;
			tbl[i][15] = 1;
			tbl[i][16] = 2;
			tbl[i][18] = 2;
		}
		return tbl;
	}

	//[(goal*3 + stage)*2] {count, sys_save index}: one of each reward, none of them once-only (index 0);
	//goals as in trophy_housyuu_get_hen_tbl
	private static short[] make_trophy_housyuu_num_tbl( int goals ) {
		short[] tbl = new short[goals * 3 * 2];
		for ( int i = 0; i < goals * 3; i++ ) tbl[i * 2] = 1;
		return tbl;
	}

	//[item] shop bits: the weapons 80..139, eight to a shop in number order (shop 7 has 136..139),
	//so each of the eight shop groups of shop_random_wep_reset has weapons to draw from; shop 0 also
	//sells the consumable 24
	private static int[] make_item_shop_tbl( int num ) {
		int[] tbl = new int[num];
		tbl[24] = 1;
		for ( int i = 80; i < 140; i++ ) tbl[i] = 1 << ( ( i - 80 ) / 8 );
		return tbl;
	}
}
