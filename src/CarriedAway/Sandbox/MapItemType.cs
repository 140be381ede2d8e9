/*
 * Map items are numbered in blocks, one per kind: trees from 0, rocks from 100, huts and lodges
 * from 200, signs 300, fences 350, others 400, gates 500, riders 600, collectables 1000, rider
 * actions 2001, then foundations, huts and the end zone in the thousands. Every value is explicit,
 * so a new member placed in a gap leaves the existing numbers unchanged.
 */
namespace CarriedAway.Sandbox
{
	public enum MapItemType
	{
	
		//solid
		tree1 = 0,
		tree2 = 1,
		tree3 = 2,
		tree4 = 3,
		tree5 = 4,
		tree6 = 5,
		tree7 = 6,
		tree8 = 7,
		tree9 = 8,
		tree10 = 9,
		/// <summary>
		/// The rock block starts at 100, which leaves 10–99 unused after tree10 (9).
		/// </summary>
		rock1 = 100,
		rock2 = 101,
		rock3 = 102,
		rock4 = 103,
		rock5 = 104,
		rock6 = 105,
		hut1 = 200,
		hut2 = 201,
		hut3 = 202,
		hut4 = 203,
		hut5 = 204,
		hut6 = 205,
		/// <summary>
		/// Lodges continue the 200 block straight after hut6 (205) instead of opening a block of
		/// their own.
		/// </summary>
		lodge1 = 206,
		lodge2 = 207,
		lodge3 = 208,

		//trigger
		sign1 = 300,
		sign2 = 301,
		sign3 = 302,
		sign4 = 303,
		sign5 = 304,
		sign6 = 305,
		sign7 = 306,
		sign8 = 307,
		sign9 = 308,

		//solid
		fence1 = 350,
		fence2 = 351,
		fence3 = 352,
		fence4 = 353,
		fence5 = 354,

		//triggers
		other1 = 400,
		 
		//water cannon
		other2 = 401,
		other3 = 402,
		
		//ramp
		other4 = 403,
		
		//dyno
		other5 = 404,
		other6 = 405,
		
		//trigger
		other7 = 406,
		other8 = 407,
		
		//barrier halt
		other9 = 408,
		//barrier multi
		other10 = 409,

		//gates
		gate1 = 500,
		gate2 = 501,
		gate3 = 502,
		gate4 = 503,
		gate5 = 504,
		gate6 = 505,
		gate7 = 506,
		gate8 = 507,
		gate9 = 508,
		gate10 = 509,

		//magicCarpet
		magicCarpet = 550,

		//solid riders
		rider1 = 600,
		rider2 = 601,
		rider3 = 602,
		rider4 = 603,
		rider5 = 604,
		rider6 = 605,
		rider7 = 606,
		rider8 = 607,
		rider9 = 608,
		rider10 = 609,
		rider11 = 610,
		rider12 = 611,
		rider13 = 612,
		rider14 = 613,
		rider15 = 614,
		rider16 = 615,
		rider17 = 616,
		rider18 = 617,
		rider19 = 618,
		rider20 = 619,
		rider21 = 620,
		//rider cow
		riderCow = 650,

		//collectible
		collectable1 = 1000,
		collectable2 = 1001,
		collectable3 = 1002,
		collectable4 = 1003,
		collectable5 = 1004,

		//actionables
		riderAction01 = 2001,
		riderAction02 = 2002,
		riderAction03 = 2003,
		riderAction04 = 2004,
		riderAction05 = 2005,
		
		/// <summary>
		/// Foundations start at 5001, start huts at 6000, end huts at 7000.
		/// </summary>
		foundation01 = 5001,
		foundation02 = 5002,
		startHut = 6000,
		dragStartHut = 6001,
		gondolaStartHut = 6002,
		endHut = 7000,
		gondolaEndHut = 7001,

		/// <summary>
		/// endZone, at 8000, is the largest value.
		/// </summary>
		endZone = 8000
		
	}
}
