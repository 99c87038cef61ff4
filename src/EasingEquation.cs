/// <summary>
/// 補間フラグ
/// </summary>
public enum EasingEquation{ 
	/// <summary>
	/// Linear is listed first, so it has value 0, which is the default for an unset field of this
	/// type.
	/// </summary>
	Linear,

	/// <summary>
	/// Each family keeps the order Out, In, InOut, OutIn, and inserting a member renumbers every
	/// later one.
	/// </summary>
	QuadEaseOut,
	QuadEaseIn,
	QuadEaseInOut,
	QuadEaseOutIn,

	ExpoEaseOut,
	ExpoEaseIn,
	ExpoEaseInOut,
	ExpoEaseOutIn,

	CubicEaseOut,
	CubicEaseIn,
	CubicEaseInOut,
	CubicEaseOutIn,

	QuartEaseOut,
	QuartEaseIn,
	QuartEaseInOut,
	QuartEaseOutIn,

	QuintEaseOut,
	QuintEaseIn,
	QuintEaseInOut,
	QuintEaseOutIn,

	CircEaseOut,
	CircEaseIn,
	CircEaseInOut,
	CircEaseOutIn,

	SineEaseOut,
	SineEaseIn ,
	SineEaseInOut ,
	SineEaseOutIn ,
	
	ElasticEaseOut,
	ElasticEaseIn,
	ElasticEaseInOut,
	ElasticEaseOutIn,

	BounceEaseOut,
	BounceEaseIn ,
	BounceEaseInOut ,
	BounceEaseOutIn,

	BackEaseOut,
	BackEaseIn,
	BackEaseInOut,
	BackEaseOutIn,
}
