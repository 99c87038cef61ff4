/// <summary>
/// Integer 2-D points of the tap-to-move route search. GSYS.next_map_posi_get and
/// GSYS.next_map_posi_ctrl return one; the field code reads x and y and may negate them.
/// </summary>
public static class Pnt
{
	/// <summary>
	/// A map position in pixels. (-1, -1) means "no point"; each call returns a new instance, so
	/// callers may change x and y freely.
	/// </summary>
	public class Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
