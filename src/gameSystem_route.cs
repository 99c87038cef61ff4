public partial class gameSystem
{
	/// <summary>
	/// Tile test of the tap-to-move route search (GSYS.next_map_posi_get), on 60-pixel map tiles:
	/// -1 outside the map (or outside the view area the player is in), 0 blocked, 1 walkable. Walkable
	/// is the test the tap handlers make: the player's hit attribute below atrWlk[1].
	/// </summary>
	public int route_tile_chk(GameLib app, int tx, int ty)
	{
		if (map_over_chk(app, app.plyIdx, tx, ty))
		{
			return -1;
		}
		return map_hit_get(app, app.plyIdx, tx, ty, 0) < app.atrWlk[1] ? 1 : 0;
	}

	/// <summary>
	/// Step test of the route search between neighbouring tiles, with the height rule of mov_hit_chk:
	/// equal heights pass; a difference of exactly 1 passes only where toti_kaidan_chk accepts the hit
	/// of the lower tile (stairs); move type 11 ignores heights.
	/// </summary>
	public bool route_step_chk(GameLib app, int fx, int fy, int tx, int ty)
	{
		int from_h = app.map_dat_height[fx][fy] & KEY_DIR_1;
		int to_h = app.map_dat_height[tx][ty] & KEY_DIR_1;
		if (from_h == to_h || app.gchr_move_type[app.plyIdx] == 11)
		{
			return true;
		}
		int diff = from_h - to_h;
		int hit;
		if (diff < 0)
		{
			hit = map_hit_get(app, app.plyIdx, fx, fy, 0);
			diff = -diff;
		}
		else
		{
			hit = map_hit_get(app, app.plyIdx, tx, ty, 0);
		}
		return diff == 1 && toti_kaidan_chk(app, hit);
	}
}
