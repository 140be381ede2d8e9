/*
 * Picks one mouse cursor per frame from a list of candidates that callers fill during the frame.
 * Gameplay code calls the static Add methods, and Update adds the UI cursor while the pointer is
 * over UI. LateUpdate then applies the candidate with the lowest priority number, empties the list
 * and puts the default cursor back in, so the next frame starts with a fallback. Adds therefore
 * only count if they happen before this component's LateUpdate in the same frame.
 */
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.InputControls;
using CarriedAway.Builder;

namespace CarriedAway.Cursors
{
	/// <summary>
	/// Pairs a cursor texture with its hotspot and a priority, where a lower number wins.
	/// </summary>
	public class CustomCursor
	{
		public Texture2D		texture;
		public int				priority;
		public Vector2			hotspot;

		public CustomCursor( Texture2D texture, int priority )
		{
			this.texture = texture;
			this.priority = priority;
			hotspot = Vector2.zero;
		}

		/// <summary>
		/// Unity measures the hotspot in pixels from the texture's top-left corner.
		/// </summary>
		public CustomCursor( Texture2D texture, int priority, Vector2 hotspot )
		{
			this.texture = texture;
			this.priority = priority;
			this.hotspot = hotspot;
		}
	}

	public class CursorManager : SingletonA< CursorManager > 
	{
		public Texture2D		openHandTexture;
		public Texture2D		closedHandTexture;
		public Texture2D		wheelCursorTexture;
		public Texture2D		buildingCursorTexture;
		public Texture2D		ropeCursorTexture;
		public Texture2D		eyeCursorTexture;
		public Texture2D		selectionBoxTexture;
		public Texture2D		writingCursorTexture;
		public Texture2D		defaultCursorTexture;

		private CustomCursor					uiCursor;
		private CustomCursor					writingCursor;
		private CustomCursor					eyeCursor;
		private CustomCursor					openHand;
		private CustomCursor					closedHand;
		private CustomCursor					selectionBoxCursor;
		private CustomCursor					buildingCursor;
		private CustomCursor					wheelCursor;
		private CustomCursor					ropeCursor;
		private CustomCursor					defaultCursor;

		/// <summary>
		/// Holds this frame's candidates. Duplicates are harmless because only the first entry
		/// after sorting is used.
		/// </summary>
		private List< CustomCursor >			currentCursors = new List< CustomCursor >();

		private void Awake()
		{
			// A lower number means a higher precedence. The writing cursor (4) beats the UI cursor
			// (5), and the default cursor (40) loses to every other cursor. Equal priorities, such
			// as building and wheel at 10, have no fixed winner, because List.Sort is not stable.
			writingCursor = new CustomCursor( writingCursorTexture, 4, new Vector2( 32, 32) );
			uiCursor = new CustomCursor( defaultCursorTexture, 5 );
			selectionBoxCursor = new CustomCursor( selectionBoxTexture, 8 );
			ropeCursor = new CustomCursor( ropeCursorTexture, 9 );
			buildingCursor = new CustomCursor( buildingCursorTexture, 10 );
			wheelCursor = new CustomCursor( wheelCursorTexture, 10 );
			eyeCursor = new CustomCursor( eyeCursorTexture, 20, new Vector2( 32, 32) );
			closedHand = new CustomCursor( closedHandTexture, 20, new Vector2( 32, 32) );
			openHand = new CustomCursor( openHandTexture, 30, new Vector2( 32, 32) );
			defaultCursor = new CustomCursor( defaultCursorTexture, 40 );

			// Seeds the list so that the first LateUpdate has an entry at index 0.
			AddDefaultCursor();
		}

		private void Update()
		{
			if ( InputManager.IsPointerOverUIObject() )
			{
				currentCursors.Add( uiCursor );
			}
		}

		public void LateUpdate()
		{
			instance.currentCursors.Sort( delegate( CustomCursor a, CustomCursor b ) 
			                         {
			    							return a.priority.CompareTo( b.priority );
			 							} );

			// After the ascending sort, index 0 holds the smallest priority. For example, with eye
			// (20), rope (9) and default (40), the rope cursor is shown.
			Cursor.SetCursor( currentCursors[ 0 ].texture, currentCursors[ 0 ].hotspot, CursorMode.Auto );

			currentCursors.Clear();

			// Re-adding the default cursor keeps the list from being empty on the next frame.
			AddDefaultCursor();
		}

		public static void AddSelectionBoxCursor()
		{
			instance.currentCursors.Add( instance.selectionBoxCursor ); 
		}

		public static void AddEyeCursor()
		{
			instance.currentCursors.Add( instance.eyeCursor );  
		}

		public static void AddWritingCursor()
		{
			instance.currentCursors.Add( instance.writingCursor ); 
		}

		/// <summary>
		/// Shows the wheel cursor when the current item type is Wheel and the building cursor
		/// otherwise. Both have priority 10.
		/// </summary>
		public static void AddBuildingCursor()
		{
			if ( ResourceManager.currentItemType == GraphItemType.Wheel )
			{
				instance.currentCursors.Add( instance.wheelCursor );  
			}
			else
			{
				instance.currentCursors.Add( instance.buildingCursor );  
			}
		}

		public static void AddRopeCursor()
		{
			instance.currentCursors.Add( instance.ropeCursor );  
		}

		public static void AddOpenHand()
		{
			instance.currentCursors.Add( instance.openHand ); 
		}

		public static void AddClosedHand()
		{
			instance.currentCursors.Add( instance.closedHand ); 
		}

		public static void AddDefaultCursor()
		{
			instance.currentCursors.Add( instance.defaultCursor ); 
		}

	}
}
