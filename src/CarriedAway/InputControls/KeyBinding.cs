/*
 * Describes one input binding (a key or mouse button plus two modifier flags) and tests it against
 * Unity's Input through Check, which keeps the time the key last went down and reads mouse and
 * modifier state shared on InputManager. The rest turns bindings into display text: ToString joins
 * modifier prefixes with a key name from NiceKeyName or a localized mouse label from
 * MouseToString. KeyBindingsToString groups a list into keyboard and mouse sections, and ParseText
 * swaps {InputControl} placeholders in a string for the matching binding text.
 */
using CarriedAway.Core;
using System;
using System.Collections.Generic;
using CarriedAway.Lang;
using UnityEngine;

namespace CarriedAway.InputControls
{
	[Serializable]
	public class KeyBinding
	{
		public bool cameraControl;
		public GameModeType category;
		public bool hideInControls;
		public StringSet.LanguageKey friendlyNameLK;
		public InputControl inputControl;
		public KeyCode key;
		public MouseButton button;
		public bool primaryModifier;
		public bool secondaryModifier;

		/// <summary>
		/// Masks inputControl with the BOTH bits so only the keyboard/mouse part remains; a result
		/// that is neither KEYBOARD nor MOUSE matches no case, so Check returns false and ToString
		/// returns an empty string.
		/// </summary>
		public InputType type { get { return ( InputType ) ( ( int ) inputControl & ( int ) InputType.BOTH ); } }

		/// <summary>
		/// Unscaled time of the last down frame seen by Check; only keyboard HOLDPAUSE reads it. It
		/// is refreshed only if Check runs in the frame the key goes down, whatever event or
		/// binding type that call asks for.
		/// </summary>
		private float mKeyDownAt = 0.0f;

		public bool Check( InputEventType eventType, bool ignoreModifiers = false, bool ignoreUI = false )
		{
			bool eventTriggered = false;
			bool isKeyDown = Input.GetKeyDown( key );
			if( isKeyDown )
			{
				mKeyDownAt = Time.unscaledTime;
			}

			switch( type )
			{
			case InputType.KEYBOARD:
				switch( eventType )
				{
				case InputEventType.DOWN:
					eventTriggered = isKeyDown;
					break;
				// HOLD and HOLDUP skip the modifier test below, so pressing or releasing a
				// modifier does not change their result.
				case InputEventType.HOLD:
					eventTriggered = Input.GetKey( key );
					ignoreModifiers = true;
					break;
				// Repeat-style press: true on the down frame, false while held up to keyHoldTime,
				// then true every frame after. With keyHoldTime 0.5 and the key pressed at t=10.0
				// it fires at 10.0, stays false until unscaled time passes 10.5, then fires each
				// frame until release.
				case InputEventType.HOLDPAUSE:
					bool isKeyHeld = Input.GetKey( key );

					if( isKeyDown )
					{
						eventTriggered = true;
					}
					else if( isKeyHeld )
					{
						float elapsedDown = Time.unscaledTime - mKeyDownAt;

						eventTriggered = elapsedDown > InputManager.keyHoldTime;
					}
					break;
				case InputEventType.HOLDUP:
					eventTriggered = !Input.GetKey( key );
					ignoreModifiers = true;
					break;
				case InputEventType.UP:
					eventTriggered = Input.GetKeyUp( key );
					break;
				}
				break;

			case InputType.MOUSE:
				int inputM = (int) button;
				switch( eventType )
				{
				// Stores the press position for CLICK to measure from; this only happens when some
				// binding is checked for DOWN in the press frame.
				case InputEventType.DOWN:
					if( Input.GetMouseButtonDown( inputM ) )
					{
						InputManager.lastMouseDownPosition = Input.mousePosition;
					}
					eventTriggered = Input.GetMouseButtonDown( inputM );
					break;
				// For mouse buttons HOLDPAUSE has no repeat delay and matches HOLD, except that it
				// still applies the modifier test.
				case InputEventType.HOLDPAUSE:
					eventTriggered = Input.GetMouseButton( inputM );
					break;
				case InputEventType.HOLD:
					eventTriggered = Input.GetMouseButton( inputM );
					break;
				case InputEventType.UP:
					eventTriggered = Input.GetMouseButtonUp( inputM );
					ignoreModifiers = true;
					break;
				case InputEventType.HOLDUP:
					eventTriggered = !Input.GetMouseButton( inputM );
					ignoreModifiers = true;
					break;
				// A click is a release within clickDistance of the stored press position, in
				// screen x and y only. Press at (100,100) and release at (103,104) give distance
				// 5, a click when clickDistance is above 5. The stored position is then zeroed, so
				// a release with no new DOWN check measures from the screen origin.
				case InputEventType.CLICK:
					if( Input.GetMouseButtonUp( inputM ) )
					{
						float mouseDist = Vector2.Distance( InputManager.lastMouseDownPosition, Input.mousePosition );
						eventTriggered = mouseDist < InputManager.clickDistance;
						InputManager.lastMouseDownPosition = Vector3.zero;
					}
					else
					{
						eventTriggered = false;
					}
					ignoreModifiers = true;
					break;
				}

				// Only mouse results are dropped while the cursor is over UI, unless ignoreUI is
				// set; keyboard results never consult cursorOverUI.
				eventTriggered &= ignoreUI || !InputManager.cursorOverUI;

				break;
			}

			// XOR makes the modifier match exact both ways: a binding without primaryModifier
			// fails while that modifier is held (false ^ true is true, negated to false), and one
			// that needs it fails while it is up.
			if( !ignoreModifiers )
			{
				eventTriggered &= !( primaryModifier ^ InputManager.PrimaryModifier );
				eventTriggered &= !( secondaryModifier ^ InputManager.SecondaryModifier );
			}

			return eventTriggered;
		}

		public override string ToString( )
		{
			string output;

			// secondaryModifier shows as Shift and primaryModifier as Ctrl, Shift first: both set
			// on KeyCode.A gives "Shift+Ctrl+A".
			string modifierString = string.Format( "{0}{1}", secondaryModifier ? "Shift+" : string.Empty, primaryModifier ? "Ctrl+" : string.Empty );
			switch( type )
			{
			case InputType.KEYBOARD:
				output = modifierString + NiceKeyName( key );
				break;
			case InputType.MOUSE:
				output = modifierString + MouseToString( button );
				break;
			default:
				output = string.Empty;
				break;
			}

			return output;
		}

		public static string MouseToString( MouseButton mb )
		{
			switch( mb )
			{
			case MouseButton.NONE:
				return string.Empty;
			case MouseButton.LEFT:
				return string.Format( "{0}", SingletonA<InputManager>.instance.leftMouseString.Get( ) );
			case MouseButton.RIGHT:
				return string.Format( "{0}", SingletonA<InputManager>.instance.rightMouseString.Get( ) );
			case MouseButton.MIDDLE:
				return string.Format( "{0}", SingletonA<InputManager>.instance.middleMouseString.Get( ) );
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Builds one line: a singular or plural keyboard label, the keyboard bindings joined by
		/// commas, then the mouse label and mouse bindings the same way, placed straight after the
		/// last keyboard entry. Bindings of any other type are left out, and an empty list gives an
		/// empty string.
		/// </summary>
		public static string KeyBindingsToString( List<KeyBinding> kbs )
		{
			string result = string.Empty;

			List<KeyBinding> keyboardKbs = kbs.FindAll( e => e.type == InputType.KEYBOARD );
			List<KeyBinding> mouseKbs = kbs.FindAll( e => e.type == InputType.MOUSE );

			int keyCount = keyboardKbs.Count;
			if( keyCount > 0 )
			{
				if( keyCount == 1 )
				{
					result = SingletonA<InputManager>.instance.keyString + ": ";
				}
				else if( keyCount > 1 )
				{
					result = SingletonA<InputManager>.instance.keysString + ": ";
				}

				// Every entry adds a trailing comma; the final one is cut off below.
				bool needsTrimming = false;
				keyboardKbs.ForEach( ( KeyBinding e ) =>
				{
					result += string.Format( "{0},", e.ToString( ) );
					needsTrimming = true;
				} );

				if( needsTrimming )
				{
					result = result.Substring( 0, result.Length - 1 );
				}
			}

			int mouseCount = mouseKbs.Count;
			if( mouseCount > 0 )
			{
				if( mouseCount == 1 )
				{
					result += SingletonA<InputManager>.instance.mouseString + ": ";
				}
				else if( mouseCount > 1 )
				{
					result += SingletonA<InputManager>.instance.miceString + ": ";
				}

				bool needsTrimming = false;
				mouseKbs.ForEach( ( KeyBinding e ) =>
				{
					result += string.Format( "{0},", e.ToString( ) );
					needsTrimming = true;
				} );

				if( needsTrimming )
				{
					result = result.Substring( 0, result.Length - 1 );
				}
			}

			return result;
		}

		public string GetTypeString( )
		{
			switch( type )
			{
			case InputType.KEYBOARD:
				return SingletonA<InputManager>.instance.keyString.Get( );
			case InputType.MOUSE:
				return SingletonA<InputManager>.instance.mouseString.Get( );
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Replaces each {Name}, where Name is an InputControl member, with that control's binding
		/// text from InputManager.GetKeyBinding in a colour tag. Braces are found in the untouched
		/// input while replacements go into output, so indexes stay valid, and Replace fills every
		/// repeat of a placeholder at once. Non-member text is logged and kept. The loop ends when
		/// no '{' remains, when a '{' has no closing '}', or after 20 brace pairs.
		/// </summary>
		public static string ParseText( string input )
		{
			int startIndex = 0;
			bool foundRemainingInstances = false;

			const int instanceSanityLimit = 20;
			
			// Sanity check in case we miss remaining instances due to bad parsing
			int parseCounter = 0;

			string output = input;
			do
			{
				parseCounter++;

				if( parseCounter > instanceSanityLimit )
				{
					foundRemainingInstances = true;
					break;
				}

				// Get next instance of {*}
				int parseStart = input.IndexOf( '{', startIndex );
				if( parseStart == -1 )
				{
					foundRemainingInstances = true;
					break;
				}

				int parseEnd = input.IndexOf( '}', parseStart );
				if( parseEnd == -1 )
				{
					break;
				}

				// Get string inside {}
				parseStart += 1;
				int length = parseEnd - parseStart;
				string foundInstance = input.Substring( parseStart, length );
				try
				{
					InputControl ic = ( InputControl ) Enum.Parse(typeof(InputControl), foundInstance );
					string friendlyKeybindString = string.Format( "<color=#FFCE42>{0}</color>", InputManager.GetKeyBinding( ic ) );
					output = output.Replace( "{" + foundInstance + "}", friendlyKeybindString );
				}
				catch( Exception )
				{
					Debug.LogErrorFormat( "Parse Error: Given string is not a valid InputControl" );
				}

				// Resumes at the closing brace so the next search looks past the placeholder just
				// handled.
				startIndex = parseEnd;
			}
			while( !foundRemainingInstances );

			return output;
		}

		/// <summary>
		/// Readable names for keypad, arrow, punctuation, lock and modifier keys; left and right
		/// Shift and Control share one label while Alt, Command and Windows keep their side. Other
		/// keys fall back to the KeyCode name, and None gives an empty string.
		/// </summary>
		public static string NiceKeyName( KeyCode keyCode )
		{
			switch( keyCode )
			{
			case KeyCode.None:
				return string.Empty;

			case KeyCode.Return:
				return "Enter";

			case KeyCode.Keypad0:
				return "NumPad 0";

			case KeyCode.Keypad1:
				return "NumPad 1";

			case KeyCode.Keypad2:
				return "NumPad 2";

			case KeyCode.Keypad3:
				return "NumPad 3";

			case KeyCode.Keypad4:
				return "NumPad 4";

			case KeyCode.Keypad5:
				return "NumPad 5";

			case KeyCode.Keypad6:
				return "NumPad 6";

			case KeyCode.Keypad7:
				return "NumPad 7";

			case KeyCode.Keypad8:
				return "NumPad 8";

			case KeyCode.Keypad9:
				return "NumPad 9";

			case KeyCode.KeypadPeriod:
				return "NumPad .";

			case KeyCode.KeypadDivide:
				return "NumPad /";

			case KeyCode.KeypadMultiply:
				return "NumPad *";

			case KeyCode.KeypadMinus:
				return "NumPad -";

			case KeyCode.KeypadPlus:
				return "NumPad +";

			case KeyCode.KeypadEnter:
				return "NumPad Enter";

			case KeyCode.KeypadEquals:
				return "NumPad =";

			case KeyCode.UpArrow:
				return "Up";

			case KeyCode.DownArrow:
				return "Down";

			case KeyCode.RightArrow:
				return "Right";

			case KeyCode.LeftArrow:
				return "Left";

			case KeyCode.PageUp:
				return "Page Up";

			case KeyCode.PageDown:
				return "Page Down";

			case KeyCode.Alpha0:
				return "0";

			case KeyCode.Alpha1:
				return "1";

			case KeyCode.Alpha2:
				return "2";

			case KeyCode.Alpha3:
				return "3";

			case KeyCode.Alpha4:
				return "4";

			case KeyCode.Alpha5:
				return "5";

			case KeyCode.Alpha6:
				return "6";

			case KeyCode.Alpha7:
				return "7";

			case KeyCode.Alpha8:
				return "8";

			case KeyCode.Alpha9:
				return "9";

			case KeyCode.Exclaim:
				return "!";

			case KeyCode.DoubleQuote:
				return "\"";

			case KeyCode.Hash:
				return "#";

			case KeyCode.Dollar:
				return "$";

			case KeyCode.Ampersand:
				return "&";

			case KeyCode.Quote:
				return "'";

			case KeyCode.LeftParen:
				return "(";

			case KeyCode.RightParen:
				return ")";

			case KeyCode.Asterisk:
				return "*";

			case KeyCode.Plus:
				return "+";

			case KeyCode.Comma:
				return ",";

			case KeyCode.Minus:
				return "-";

			case KeyCode.Period:
				return ".";

			case KeyCode.Slash:
				return "/";

			case KeyCode.Colon:
				return ":";

			case KeyCode.Semicolon:
				return ";";

			case KeyCode.Less:
				return "<";

			case KeyCode.Equals:
				return "=";

			case KeyCode.Greater:
				return ">";

			case KeyCode.Question:
				return "?";

			case KeyCode.At:
				return "@";

			case KeyCode.LeftBracket:
				return "[";

			case KeyCode.Backslash:
				return "\\";

			case KeyCode.RightBracket:
				return "]";

			case KeyCode.Caret:
				return "^";

			case KeyCode.Underscore:
				return "_";

			case KeyCode.BackQuote:
				return "`";

			case KeyCode.Numlock:
				return "Num Lock";

			case KeyCode.CapsLock:
				return "Caps Lock";

			case KeyCode.ScrollLock:
				return "Scroll Lock";

			case KeyCode.RightShift:
				return "Shift";

			case KeyCode.LeftShift:
				return "Shift";

			case KeyCode.RightControl:
				return "Control";

			case KeyCode.LeftControl:
				return "Control";

			case KeyCode.RightAlt:
				return "Right Alt";

			case KeyCode.LeftAlt:
				return "Left Alt";

			case KeyCode.LeftCommand:
				return "Left Command";

			case KeyCode.LeftWindows:
				return "Left Windows";

			case KeyCode.RightCommand:
				return "Right Command";

			case KeyCode.RightWindows:
				return "Right Windows";

			case KeyCode.AltGr:
				return "Alt GR";

			default:
				return keyCode.ToString( );
			}
		}
	}
}
