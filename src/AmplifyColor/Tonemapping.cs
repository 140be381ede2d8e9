using UnityEngine;


namespace AmplifyColor
{
	public enum Tonemapping
	{
		/// <summary>
		/// Values are explicit; zero leaves tone mapping off and is the default.
		/// </summary>
		Disabled        =  0,
		Photographic    =  1,   // classic photographic tone mapping
		FilmicHable     =  2,   // filmic curve tone mapping operator
		FilmicACES      =  3,   // ACES filmic tone mapping operator
	}
}
