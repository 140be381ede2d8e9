/*
 * Lets the player drag a rope from a start hut's exit, around tower wheels, to a handle, and draws
 * that path with a scrolling line and evenly spaced link sprites. Init subscribes inputControls to
 * the input manager at high priority. On each call while the line is shown, it rebuilds the wheel
 * list if a BuildModeDirty event arrived, rebuilds the drawn points, and, while the handle is
 * dragged, sweeps the handle's movement for wheels to wrap or unwrap. The wheel list runs from hut
 * to handle, and currentPosition picks the wheel whose neighbours the tangent helpers use. Build
 * mode events call Init and Finish, and Init must run before anything that reads the handle,
 * because SetActive creates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CarriedAway.Core;
using CarriedAway.Lifts;
using CarriedAway.Sandbox;
using CarriedAway.InputControls;
using UnityEngine;
using UnityEngine.EventSystems;
using Color = UnityEngine.Color;
using CarriedAway.Utilities;
using UnityEngine.UI;

namespace CarriedAway.Builder
{
	public class ManualRope : MonoBehaviour
	{
		/// <summary>
		/// Supplies the motor and exit transforms that form the first two rope points, and the
		/// position used to match a saved rope on load.
		/// </summary>
		public StartHut startHut;
		/// <summary>
		/// Receives the handle's first end hut whenever the handle is attached to the motor.
		/// </summary>
		public MotorRope rope;

		[Header("Settings")]
		public LiftSettings liftSettings;
		/// <summary>
		/// linkSpacing times relativeSpawnDistance is the distance between sampled link points
		/// along the rope.
		/// </summary>
		public RopeSettings ropeSettings;

		[Header("Rope Limit")]
		public float length;
		public Image spareRopeBar;

		/// <summary>
		/// Denominator of the spare rope bar fill in findSpareRope.
		/// </summary>
		public float maxLength = 20f;

		private float mTotalDistance;

		private float spareRope;

		/// <summary>
		/// Number of whole clickDistance steps in the last measured length; a change plays the drag
		/// sound.
		/// </summary>
		private int clickNumber;

		[Header("SFX")]
		public float clickDistance = 1f;

		[Header("Linerenderer")]
		public bool lineDroop;

		public float lineWidth = 0.1f;
		public float lineSpeed;
		/// <summary>
		/// Grows by lineSpeed on every pass and scrolls the line texture.
		/// </summary>
		private float mLineRendererOffset;
		private LineRenderer mLineRenderer;
		/// <summary>
		/// Rebuilt on every pass in this order: hut motor, hut exit, each wheel's points, then the
		/// handle or the handle's end positions.
		/// </summary>
		private List<Vector3> mLineRendererPositions;
		private List<GameObject> ropeItemSprites = new List<GameObject>();
		/// <summary>
		/// Evenly spaced points along the drawn path; every spacing-th point gets a link sprite.
		/// </summary>
		private List<Vector2> linkPositions = new List<Vector2>();

		[Range(1, 60)] public float droopinessOfArc;

		/// <summary>
		/// Handle position at the end of the previous input pass, used as the start of the
		/// collision sweep.
		/// </summary>
		private Vector2 lastKnownPosition;
		/// <summary>
		/// Ordered from the hut towards the handle.
		/// </summary>
		private List<ManualRopeWheel> mWheels = new List<ManualRopeWheel>();
		public GameObject ropeHandlePrefab;
		private RopeHandle mRopeHandle;

		private List<ManualRopeLine> mLines;
		private ManualRopeLine mCurrentLine;

		/// <summary>
		/// Index of the wheel that the Previous, Current and Next properties are relative to.
		/// </summary>
		private int currentPosition;

		private bool firstLoad;
		private bool collidedThisFrame;

		/// <summary>
		/// Set only while in builder mode; recalculate does nothing otherwise.
		/// </summary>
		private bool readyToRecalculate;
		/// <summary>
		/// Set by BuildModeDirty and cleared at the end of the next input pass.
		/// </summary>
		private bool needToRecalculate;

		public List<Vector2> RopePositions
		{
			get
			{
				// Drops the z component of each drawn point.
				return mLineRendererPositions.ConvertAll(new Converter<Vector3, Vector2>(e => (Vector2) e));
			}
		}

		public RopeHandle RopeHandle
		{
			get
			{
				return mRopeHandle;
			}
		}

		public ManualRopeWheel CurrentWheel
		{
			get
			{
				if (mWheels.Count == 0)
					return null;

				return mWheels[currentPosition];
			}
		}

		/// <summary>
		/// Null at index 0, where PreviousWheelExit falls back to the hut exit.
		/// </summary>
		public ManualRopeWheel PreviousWheel
		{
			get
			{
				if (currentPosition == 0)
					return null;

				return mWheels[currentPosition - 1];
			}
		}

		/// <summary>
		/// Null at the last index, where NextWheelEnter falls back to the handle.
		/// </summary>
		public ManualRopeWheel NextWheel
		{
			get
			{
				if (currentPosition == mWheels.Count - 1)
					return null;
				
				return mWheels[currentPosition + 1];
			}
		}

		public Vector3 PreviousWheelExit
		{
			get
			{
				if (PreviousWheel == null)
					return startPositions[1];

				return PreviousWheel.ropeExit;
			}
		}

		public Vector3 CurrentWheelExit
		{
			get
			{
				if (CurrentWheel == null)
				{
					return startPositions[1];
				}

				return CurrentWheel.ropeExit;
			}
		}

		public Vector3 NextWheelEnter
		{
			get
			{
				if (NextWheel == null)
				{
					return mRopeHandle.transform.position;
				}

				return NextWheel.ropeEnter;
			}
		}

		/// <summary>
		/// Builds a new list on every access, with the motor at index 0 and the exit at index 1.
		/// </summary>
		public List<Vector3> startPositions
		{
			get
			{
				List<Vector3> list = new List<Vector3>();
				list.Add(startHut.motorTransform.position);
				list.Add(startHut.exitTransform.position);
				return list;
			}
		}

		/// <summary>
		/// Entry just before the final drawn position.
		/// </summary>
		private Vector2 startBoxSegment
		{
			get
			{
				return mLineRendererPositions[mLineRendererPositions.Count - 2];
			}
			set
			{
				mLineRendererPositions[mLineRendererPositions.Count - 2] = value;
			}
		}

		/// <summary>
		/// Returns null until the handle exists; the hut position is stored so Load can match this
		/// rope to its save.
		/// </summary>
		public ManualRopeSave Save()
		{
			if (mRopeHandle == null)
				return null;

			return new ManualRopeSave(mWheels,
				                (Vector2) mRopeHandle.transform.position,
				                (Vector2) startHut.transform.position);
		}

		public void Load()
		{
			// Nothing is restored without a map save, or for a tutorial that is not yet done.
			bool shouldLoad = MapEditor.currentMapSave != null && !(MapEditor.currentMapSave.isTutorial && !MapEditor.currentMapSave.tutorialDone);

			if (!shouldLoad)
				return;

			Load(MapEditor.currentMapSave.levelSave.ropeSaves);
		}

		/// <summary>
		/// Takes the first save whose hut position lies within 0.06 of this hut, then restores the
		/// wheels and the handle.
		/// </summary>
		public void Load(List<ManualRopeSave> ropeSaves)
		{
			if (ropeSaves == null)
				return;

			ManualRopeSave save = new ManualRopeSave();

			float tolerance = 0.060f;
			foreach (ManualRopeSave rope in ropeSaves)
			{
				if (rope.startHutPosition.Approx((Vector2) startHut.transform.position, tolerance))
				{
					save = rope;
					break;
				}
			}

			if (save == null || !save.isSaved)
				return;

			mWheels = save.wheels;
			mRopeHandle.transform.position = save.endPosition;
			// Keeps a later sweep starting from the restored handle rather than from the handle's
			// previous place.
			lastKnownPosition = save.endPosition;

			// Needs the handle to exist, so this must follow SetActive, as Init arranges.
			mRopeHandle.CheckEndPositionLock();
		}

		void Awake()
		{
			mLineRenderer = GetComponent<LineRenderer>();
			mLineRendererPositions = new List<Vector3>();
			mWheels = new List<ManualRopeWheel>();
			mLines = new List<ManualRopeLine>();

			// Build mode events are wired in Awake and removed only in OnDestroy, so they still
			// arrive while the object is disabled. BuildModeDirty instead follows enable and disable.
			EventManager.StartListening(GameEvent.BuildModeEntering, buildModeEntering);
			EventManager.StartListening(GameEvent.BuildModeExiting, buildModeExiting);

			// Enables recalculation when the object is created while the game is already in
			// builder mode.
			if (GameModeManager.CurrentGameModeType == GameModeType.Builder)
			{
				readyToRecalculate = true;
			}
		}

		private void OnEnable()
		{
			EventManager.StartListening(GameEvent.BuildModeDirty, wheelsChanged);
		}

		private void OnDestroy()
		{
			EventManager.StopListening(GameEvent.BuildModeEntering, buildModeEntering);
			EventManager.StopListening(GameEvent.BuildModeExiting, buildModeExiting);
		}

		private void OnDisable()
		{
			// Hides the line and the handle and stops input handling whenever the object is
			// disabled.
			Finish();
			EventManager.StopListening(GameEvent.BuildModeDirty, wheelsChanged);
		}

		/// <summary>
		/// Subscribes first, then creates or shows the handle that Load needs; in the main menu the
		/// saved rope is restored and then hidden straight away.
		/// </summary>
		public void Init()
		{
			InputManager.Subscribe(inputControls, ActionPriority.High);
			SetActive(true);

			Load();

			if (GameModeManager.CurrentGameModeType == GameModeType.MainMenu)
				Finish();
		}

		public void Finish()
		{
			SetActive(false);
			InputManager.UnSubscribe(inputControls, ActionPriority.High);
		}

		public void Reset()
		{
			mWheels.Clear();

			if (mRopeHandle != null)
			{
				// Puts the handle handleStartOffset units along the motor direction from the hut
				// exit, detached.
				mRopeHandle.transform.position = startPositions[1] + startHut.handleStartOffset * startHut.motorDirection;
				mRopeHandle.attachedToMotor = false;
			}
		}

		/// <summary>
		/// The first call creates the handle and leaves it active whatever value is; later calls
		/// show or hide it. The line renderer's enabled flag gates inputControls.
		/// </summary>
		public void SetActive(bool value)
		{
			clearSprites();

			mLineRenderer.enabled = value;

			if (mRopeHandle == null)
			{
				mRopeHandle = Instantiate(ropeHandlePrefab, transform).GetComponent<RopeHandle>();
				mRopeHandle.manualRope = this;
				mRopeHandle.Init();
			}
			else
			{
				mRopeHandle.gameObject.SetActive(value);
			}
		}

		private void inputControls()
		{
			if (!mLineRenderer.enabled)
				return;
			
			// The wheel list is corrected before the drawn points are rebuilt from it.
			if (needToRecalculate)
			{
				recalculate();
			}

			setLineRendererPositions();

			if (mRopeHandle.dragging || needToRecalculate)
			{
				// The sweep always works at the rope's free end, so the last wheel is made
				// current; with no wheels this is -1, and CurrentWheel then returns null.
				currentPosition = mWheels.Count - 1;

				checkRopeCollisions();

				updateCurrentWheel();
			}

			lastKnownPosition = RopeHandle.transform.position;

			needToRecalculate = false;
		}

		private void setLineRendererPositions()
		{
			// Distance and link sprites below are computed from the positions kept from the
			// previous call, before the list is rebuilt.
			mLineRendererOffset += lineSpeed;

			findTotalDistance();
			setRopeItemSprites();
			
			mLineRendererPositions.Clear();

			mLineRendererPositions = GetLineRendererPositions();

			ropeAtEnd();

			mLineRenderer.positionCount = mLineRendererPositions.Count;
			mLineRenderer.SetPositions(mLineRendererPositions.ToArray());

			// Scrolls the texture backwards by the accumulated offset so the rope appears to move.
			mLineRenderer.material.SetTextureOffset("_MainTex", new Vector2(-mLineRendererOffset, 0f));
		}

		private List<Vector3> GetLineRendererPositions()
		{
			List<Vector3> positions = new List<Vector3>();

			positions.AddRange(startPositions);

			foreach (ManualRopeWheel wheel in mWheels)
			{
				positions.AddRange(wheel.pointsAroundCircle);
			}

			positions.Add(mRopeHandle.transform.position);

			return positions;
		}

		/// <summary>
		/// With spacing 3 and ten link positions, j takes 2, 5 and 8, so three sprites exist.
		/// Existing sprites are moved, missing ones are created, and any extras are destroyed from
		/// the end.
		/// </summary>
		private void setRopeItemSprites()
		{
			findRopeItemPositions();

			int i = 0;

			for (int j = liftSettings.spacing - 1; j < linkPositions.Count; j += liftSettings.spacing)
			{
				i++;

				if (ropeItemSprites.Count >= i)
				{
					ropeItemSprites[i - 1].transform.position = linkPositions[j];
				}
				else
				{
					GameObject link = Instantiate(liftSettings.ropeItemSprite, transform, false);
					link.transform.position = linkPositions[j];
					ropeItemSprites.Add(link);
				}
			}

			if (ropeItemSprites.Count > i)
			{
				for (int j = ropeItemSprites.Count - 1; j >= i; j--)
				{
					Destroy(ropeItemSprites[j]);
					ropeItemSprites.RemoveAt(j);
				}
			}
		}

		private void clearSprites()
		{
			foreach (GameObject sprite in ropeItemSprites)
			{
				Destroy(sprite);
			}

			ropeItemSprites.Clear();
		}

		/// <summary>
		/// Walks each segment and carries the leftover distance into the next. With a step of 0.5
		/// over segments of length 1.2 and 1, points fall at 0, 0.5 and 1.0 on the first, with 0.3
		/// carried over, then at 0.3 and 0.8 on the second.
		/// </summary>
		private void findRopeItemPositions()
		{
			linkPositions.Clear();
			float excessLen = 0.0f;
			float currLen = 0;

			for (int i = 0, pointLen = mLineRendererPositions.Count; i < pointLen - 1; ++i)
			{
				Vector3 p0 = mLineRendererPositions[i];
				Vector3 p1 = mLineRendererPositions[i + 1];
				Vector3 dir = p1 - p0;
				float len = dir.magnitude;

				while (excessLen < len)
				{
					Vector3 pos = Vector3.Lerp(p0, p1, excessLen / len);

					// A zero step would never advance excessLen, so the loop stops here instead of
					// spinning.
					if (ropeSettings.linkSpacing == 0 || ropeSettings.relativeSpawnDistance == 0)
						break;

					excessLen += ropeSettings.linkSpacing * ropeSettings.relativeSpawnDistance;
					currLen += ropeSettings.linkSpacing * ropeSettings.relativeSpawnDistance;

					linkPositions.Add(pos);
				}

				// Carries the overshoot past this segment's end into the next one.
				excessLen -= len;
			}
		}

		private void findTotalDistance()
		{
			mTotalDistance = 0;

			for (int i = 0; i < mLineRendererPositions.Count - 1; i++)
			{
				float dist = Vector3.Distance(mLineRendererPositions[i], mLineRendererPositions[i + 1]);

				mTotalDistance += dist;
			}

			length = mTotalDistance;

			// With clickDistance 1, a length growing from 3.9 to 4.1 moves the count from 3 to 4.
			// The sound is skipped on the first measurement, when the count was 0, and while the
			// handle is attached.
			int newClickNumber = (int) (mTotalDistance / clickDistance);

			if (newClickNumber != clickNumber)
			{
				if (clickNumber != 0)
				{
					if (!mRopeHandle.attachedToMotor)
						AkSoundEngine.PostEvent("Play_Rope_Drag", gameObject);
				}

				clickNumber = newClickNumber;
			}
		}

		/// <summary>
		/// Sums every segment except the last one to the handle for spareRope, while the bar fill
		/// uses the full measured length.
		/// </summary>
		private void findSpareRope()
		{
			float rope = 0f;

			for (int i = 0; i < mLineRendererPositions.Count - 2; i++)
			{
				rope += Vector3.Distance(mLineRendererPositions[i], mLineRendererPositions[i + 1]);
			}

			spareRope = maxLength - rope;

			spareRopeBar.fillAmount = (maxLength - mTotalDistance) / maxLength;
		}

		/// <summary>
		/// Inserts the wheel and makes it current, so Previous and Next name its neighbours. The
		/// entry tangent comes from the previous exit, or the hut exit. The exit tangent aims at
		/// the next entry, or the handle. The winding picks tangent 0 or 1.
		/// </summary>
		public void AddWheel(Wheel wheel, bool clockwise, int position)
		{
			mWheels.Insert(position, new ManualRopeWheel(wheel.position, wheel.radius, clockwise));
			currentPosition = position;

			CurrentWheel.ropeEnter = MathUtility.FindTangentsFromOuterPoint(CurrentWheel.position, CurrentWheel.radius,
				PreviousWheelExit)[CurrentWheel.clockwise ? 0 : 1];
			// NextWheelEnter still holds the neighbour's old entry here, because the neighbour is
			// re-aimed only after this.
			CurrentWheel.ropeExit = MathUtility.FindTangentsFromOuterPoint(CurrentWheel.position, CurrentWheel.radius,
				NextWheelEnter)[CurrentWheel.clockwise ? 1 : 0];

			// The neighbours are re-aimed at the new wheel's fresh tangents, and their arc points
			// are refreshed.
			if (PreviousWheel != null)
			{
				PreviousWheel.ropeExit = MathUtility.FindTangentsFromOuterPoint(PreviousWheel.position, PreviousWheel.radius,
					CurrentWheel.ropeEnter)[PreviousWheel.clockwise ? 1 : 0];

				PreviousWheel.CalculatePositions();
			}

			if (NextWheel != null)
			{
				NextWheel.ropeEnter = MathUtility.FindTangentsFromOuterPoint(NextWheel.position, NextWheel.radius,
					CurrentWheel.ropeExit)[NextWheel.clockwise ? 0 : 1];

				NextWheel.CalculatePositions();
			}

			CurrentWheel.CalculatePositions();

			// Records the span from the previous exit to the new entry for findClosestLine.
			mLines.Add(new ManualRopeLine(PreviousWheel, CurrentWheel, PreviousWheelExit, CurrentWheel.ropeEnter));
		}

		/// <summary>
		/// Decides whether the rope has unwrapped from a wheel. The angle runs from entry to exit
		/// around the centre, is negated for clockwise wheels so both windings share one sign, and
		/// is folded into 0 to 360.
		/// </summary>
		private bool checkForReleasingWheel(ManualRopeWheel wheel)
		{
			int count = mLineRendererPositions.Count;

			if (mWheels.Count == 0)
				return false;

			// While the handle sits inside the wheel, the wheel is never released.
			if (MathUtility.IsPointInsideCircle(wheel.position, wheel.radius, (Vector2)mRopeHandle.transform.position))
				return false;

			float angle = MathUtility.FindAngleBetweenThreePoints(wheel.ropeEnter, wheel.position, wheel.ropeExit);
			angle *= wheel.clockwise ? -1 : 1;
			angle = angle < 0 ? angle + 360 : angle;

			if (wheel.clockwise)
			{
				angle = angle < 0 ? angle + 360 : angle;
			}
			else
			{
				angle = angle < 0 ? angle + 360 : angle;
			}

			// Crossings of 270 are counted only away from the 0/360 seam, so a wrap beyond a full
			// turn keeps the wheel. For example, going from 260 to 280 counts one turn.
			if (angle > 10 && angle < 340)
			{
				if (wheel.angle < 270 && angle > 270)
				{
					wheel.fullCircleCount++;
				}

				if (wheel.angle > 270 && angle < 270)
				{
					wheel.fullCircleCount--;
				}
			}

			wheel.angle = angle;

			// A rope pulled back past its entry gives a small negative angle such as -10, folded
			// to 350. That is above 275 with no full turn counted, so the wheel is released.
			return wheel.angle > 275 && wheel.fullCircleCount < 1;
		}

		private void removeWheel(ManualRopeWheel wheel)
		{
			mWheels.Remove(wheel);
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		/// </summary>
		private void removeDeletedWheelsFromList()
		{
			for (int i = mWheels.Count - 1; i >= 0; i--)
			{
				if (mWheels[i] == null)
				{
					mWheels.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Rebuilds the wrap after the world changed. It drops wheels whose tower is gone, re-aims
		/// the tangents and releases unwrapped wheels. It repeats this because a removal changes
		/// the neighbours' tangents.
		/// </summary>
		private void recalculate()
		{
			if (!readyToRecalculate)
				return;

			findWheels();
			findWheelTangents();
			recalculateWheelAngles();
			checkForWheelsRemoval();
			findWheelTangents();
			recalculateWheelAngles();
			checkForWheelsRemoval();

			if (mWheels.Count == 0)
				return;
			
			List<ManualRopeLine> lines = new List<ManualRopeLine>();

			int count = mWheels.Count;

			// Two wheels give three spans: hut to wheel 0, wheel 0 to wheel 1, and wheel 1 to the
			// handle.
			lines.Add(new ManualRopeLine(null, mWheels[0], startHut.exitTransform.position, mWheels[0].ropeEnter));

			int i;
			for (i = 0; i < count - 1; i++)
			{
				lines.Add(new ManualRopeLine(mWheels[i], mWheels[i + 1], mWheels[i].ropeExit, mWheels[i + 1].ropeEnter));
			}

			// After the loop, i is count - 1, the last wheel.
			lines.Add(new ManualRopeLine(mWheels[i], null, mWheels[i].ropeExit, mRopeHandle.transform.position));

			count = lines.Count;

			// A hit on segment i inserts the new wheel between that segment's two wheels, at index
			// i plus the wheels already inserted before it. The lines were built before the loop,
			// so later segments still use the old endpoints.
			int inserted = 0;
			for (i = 0; i < count; i++)
			{
				Vector2 p1 = lines[i].point1;
				Vector2 p2 = lines[i].point2;

				// The span's own end wheels are ignored so it does not hit the wheels it is
				// attached to.
				Wheel wheel = collisionWithWheel(p1, p2, new List<ManualRopeWheel>{lines[i].previousWheel, lines[i].nextWheel});

				if (wheel != null)
				{
					AddWheel(wheel, wheel.clockwise, i + inserted);
					inserted++;
				}
			}
		}

		/// <summary>
		/// Looks up a tower wheel in each stored wheel's area. It drops the entry if none is found,
		/// otherwise it shifts the stored points by the offset so the rope follows a moved wheel.
		/// </summary>
		private void findWheels()
		{
			for (int i = mWheels.Count - 1; i >= 0; i--)
			{
				Wheel aWheel = Graph.GetGraphItemAtArea<Wheel>((Vector2)mWheels[i].position, mWheels[i].radius, new List<Wheel>(), GraphType.Tower);

				if (aWheel == null)
				{
					mWheels.RemoveAt(i);
					continue;
				}

				mWheels[i].AdjustPositions((Vector3)aWheel.position - mWheels[i].position);
			}
		}

		/// <summary>
		/// The first entry comes from the hut exit and the last exit aims at the handle.
		/// Consecutive wheels with the same winding share an outer tangent, while opposite windings
		/// cross between them on an inner tangent.
		/// </summary>
		private void findWheelTangents()
		{
			if (mWheels.Count < 1)
				return;

			int count = mWheels.Count;
			mWheels[0].ropeEnter = MathUtility.FindTangentsFromOuterPoint(mWheels[0].position, mWheels[0].radius,
				startHut.exitTransform.position)[mWheels[0].clockwise ? 0 : 1];

			int i;
			for (i = 0; i < count - 1; i++)
			{
				int direction = mWheels[i].clockwise ? 1 : -1;

				Vector2[] tangents = new Vector2[2];

				if (mWheels[i].clockwise == mWheels[i + 1].clockwise)
				{
					tangents = MathUtility.OuterTangentBetweenTwoCircles(mWheels[i].position, mWheels[i].radius,
						mWheels[i + 1].position, mWheels[i + 1].radius, direction);
				}
				else
				{
					tangents = MathUtility.InnerTangentBetweenTwoCircles(mWheels[i].position, mWheels[i].radius,
						mWheels[i + 1].position, mWheels[i + 1].radius, -direction);
				}

				mWheels[i].ropeExit = tangents[0];
				mWheels[i + 1].ropeEnter = tangents[1];
			}

			// With one wheel the loop is skipped and i stays 0.
			mWheels[i].ropeExit = MathUtility.FindTangentsFromOuterPoint(mWheels[i].position, mWheels[i].radius,
				mRopeHandle.transform.position)[mWheels[i].clockwise ? 1 : 0];
		}

		private void recalculateWheelAngles()
		{
			foreach (ManualRopeWheel wheel in mWheels)
			{
				wheel.CalculatePositions();
			}
		}

		private bool checkForWheelsRemoval()
		{
			bool wheelRemoved = false;

			// Walks backwards so removals do not skip entries.
			for (int i = mWheels.Count - 1; i >= 0; i--)
			{
				if (checkForReleasingWheel(mWheels[i]))
				{
					removeWheel(mWheels[i]);
					wheelRemoved = true;
				}
			}

			return wheelRemoved;
		}

		/// <summary>
		/// Even indices from 2 are taken as a wheel's entry, with the next index as its exit: i = 2
		/// uses wheel 0 and i = 4 uses wheel 1, with ten arc points between them. Odd spans are
		/// straight unless lineDroop adds a sag arc.
		/// </summary>
		private List<Vector3> addArcsAroundCircles(List<Vector3> positions)
		{
			List<Vector2> result = new List<Vector2>();
			result.Add(positions[0]);
			result.Add(positions[1]);

			for (int i = 1; i < positions.Count - 1; i++)
			{
				if (i % 2 == 0)
				{
					int index = i/2 - 1;

					if (index >= mWheels.Count)
						continue;
					
					Vector2 A = positions[i];
					Vector2 B = positions[i + 1];

					result.AddRange(MathUtility.ArcBetweenTwoPoints(A, B, mWheels[index].position, mWheels[index].radius,
						mWheels[index].clockwise ? 1 : -1, 10));
				}
				else
				{
					if (lineDroop)
						result.AddRange(addArcBetweenTwoPoints(positions[i], positions[i + 1], droopinessOfArc));
				}
			}

			result.Add(positions[positions.Count - 1]);

			return result.ConvertAll(new Converter<Vector2, Vector3>(e => e));
		}

		/// <summary>
		/// Re-aims the last wheel's exit tangent at the handle's current position.
		/// </summary>
		private void updateCurrentWheel()
		{
			if (CurrentWheel == null)
				return;
			
			CurrentWheel.ropeExit = MathUtility.FindTangentsFromOuterPoint(CurrentWheel.position, CurrentWheel.radius, 
				RopeHandle.transform.position)[CurrentWheel.clockwise ? 1 : 0];

			CurrentWheel.CalculatePositions();
		}

		private void ropeAtEnd()
		{
			// Droop follows attachment. When attached, the handle point is replaced by the
			// handle's end positions, and the motor rope is given the first end hut.
			lineDroop = mRopeHandle.attachedToMotor;

			if (mRopeHandle.attachedToMotor)
			{
				mLineRendererPositions.RemoveAt(mLineRendererPositions.Count - 1);
				mLineRendererPositions.AddRange(mRopeHandle.endPositions);
				rope.mEndHut = mRopeHandle.endHuts[0];
			}
		}

		/// <summary>
		/// Linecasts on the entities layer and takes the first wheel hit that qualifies. Wheels
		/// containing the end point, such as one the handle rests on, are skipped, as are wheels
		/// overlapping an ignored wheel. The winding comes from which side of the segment the
		/// centre lies on, and it is written into the Wheel.
		/// </summary>
		private Wheel collisionWithWheel(Vector2 start, Vector2 end, List<ManualRopeWheel> wheelsToIgnore = null)
		{
			RaycastHit2D[] hits = Physics2D.LinecastAll(start, end, 1 << LayerMask.NameToLayer("entities"));

			foreach (RaycastHit2D hit in hits)
			{
				Wheel wheel = hit.collider.gameObject.GetComponent<Wheel>();

				if (wheel == null)
					continue;

				if (MathUtility.IsPointInsideCircle(wheel.position, wheel.radius, end))
					continue;

				bool ignore = false;

				foreach (ManualRopeWheel ignoreWheel in wheelsToIgnore)
				{
					if (ignoreWheel == null)
						continue;

					if (MathUtility.OverlapCircles(wheel.position, ignoreWheel.position, wheel.radius, ignoreWheel.radius))
					{
						ignore = true;
						break;
					}
				}

				if (ignore)
					continue;

				bool clockwise = MathUtility.IsPointAboveLine(start, wheel.position, end);

				wheel.clockwise = clockwise;

				return wheel;
			}

			return null;
		}

		/// <summary>
		/// Samples 21 points, t = 0, 0.05, …, 1, between the last and the current handle positions,
		/// so a fast drag cannot jump over a wheel. At most one wheel is added or released per
		/// pass.
		/// </summary>
		private void checkRopeCollisions()
		{
			int divisions = 20;

			for (int i = 0; i <= divisions; i++)
			{
				float t = (float) i / divisions;

				Vector2 pos = Vector2.Lerp(lastKnownPosition, RopeHandle.transform.position, t);

				if (CurrentWheel != null)
				{
					CurrentWheel.ropeExit = MathUtility.FindTangentsFromOuterPoint(CurrentWheel.position, CurrentWheel.radius, 
						pos)[CurrentWheel.clockwise ? 1 : 0];
				}

				Wheel wheel = collisionWithWheel(CurrentWheelExit, pos, new List<ManualRopeWheel>{CurrentWheel});

				if (wheel != null)
				{
					AddWheel(wheel, wheel.clockwise, mWheels.Count);
					currentPosition = mWheels.Count - 1;
					return;
				}

				// With no wheels, CurrentWheel is null, but checkForReleasingWheel returns false
				// before reading it.
				if (checkForReleasingWheel(CurrentWheel))
				{
					removeWheel(CurrentWheel);
					currentPosition = mWheels.Count - 1;
					return;
				}
			}
		}

		/// <summary>
		/// Treats the drooped span from A to B as an arc of a circle whose centre side depends on
		/// which point is further left. Wheels in that circle that are not already in the list are
		/// inserted before the last wheel: outside the arc they take the droop winding, and inside
		/// within one wheel radius of the edge they take the opposite winding.
		/// </summary>
		private void checkRopeCollisionsWithArc(Vector2 A, Vector2 B)
		{
			bool withDroop = A.x < B.x;
			int t = withDroop ? 1 : 0;

			Vector2 centre = MathUtility.CalculateCentreOfCircleFromChord(A, B, droopinessOfArc * Mathf.Deg2Rad)[t];

			float radius = Vector2.Distance(centre, B);

			Collider2D[] allInRange = Physics2D.OverlapCircleAll(centre, radius, 1 << LayerMask.NameToLayer("entities"));

			foreach (Collider2D col in allInRange)
			{
				Wheel w = col.gameObject.GetComponent<Wheel>();

				if (w == null)
					continue;

				if (mWheels.Find(e => e.position.Approx((Vector3) w.position, 0.01f)) != null)
					continue;

				bool first = MathUtility.IsPointAboveLine(centre, w.position, withDroop ? B : A);
				bool second = MathUtility.IsPointAboveLine(centre, w.position, withDroop ? A : B);

				bool dir = first && second;
				
				float wheelDistance = Vector2.Distance(centre, w.position);

				if (dir)
				{
					Circle wheel = new Circle(w.radius, w.transform.position);

					if (!MathUtility.IsPointInsideCircle(centre, radius, w.position))
					{
						AddWheel(w, withDroop, mWheels.Count - 1);
					}
					else if(radius - wheelDistance < w.radius)
					{
						AddWheel(w, !withDroop, mWheels.Count - 1);
					}
				}
			}
		}

		/// <summary>
		/// Picks the centre side and the sweep direction from whether A lies left of B, then
		/// returns one arc from A to B.
		/// </summary>
		public List<Vector2> addArcBetweenTwoPoints(Vector2 A, Vector2 B, float angle)
		{
			int t = A.x < B.x ? 1 : 0;
			int d = A.x > B.x ? 1 : -1;
			angle *= Mathf.Deg2Rad;

			Vector2 centre = MathUtility.CalculateCentreOfCircleFromChord(A, B, droopinessOfArc * Mathf.Deg2Rad)[t];

			float radius = Vector2.Distance(centre, B);
			
			return MathUtility.ArcBetweenTwoPoints(A, B, centre, radius, d, 1);
		}

		/// <summary>
		/// Reruns Init, which subscribes input and reloads, then reinitialises the handle.
		/// </summary>
		public void FlipDirection()
		{
			Init();
			mRopeHandle.Init();
		}

		/// <summary>
		/// Finds the span nearest the pointer. On press, it inserts the closest point at the front
		/// of the next wheel's points and moves that point with the pointer until release.
		/// </summary>
		private void lineGrabbing()
		{
			if (mLines.Count < 1)
				return;

			Vector2 mousePos = InputManager.worldPosition;

			ManualRopeLine line = findClosestLine(mousePos);

			Vector3 point = line.GetClosestPoint(mousePos);

			if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN))
			{
				mCurrentLine = line;
				mCurrentLine.nextWheel.pointsAroundCircle.Insert(0, point);
			}

			if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP))
			{
				mCurrentLine = null;
			}

			if (mCurrentLine != null)
			{
				updateLine();
			}
		}

		private ManualRopeLine findClosestLine(Vector2 point)
		{
			ManualRopeLine closest = null;
			// Squared distance, so spans more than about 316 units away are never chosen and null
			// is returned.
			float distance = 100000;

			foreach (ManualRopeLine aLine in mLines)
			{
				float d = aLine.SquaredDistanceFromLine(point);

				if (d < distance)
				{
					closest = aLine;
					distance = d;
				}
			}

			return closest;
		}

		private void updateLine()
		{
			Vector2 mousePos = InputManager.worldPosition;
			mCurrentLine.nextWheel.pointsAroundCircle[0] = mousePos;
		}

		private void buildModeEntering()
		{
			// Shows the rope and enables recalculation for builder mode.
			Init();
			readyToRecalculate = true;
		}

		private void buildModeExiting()
		{
			// Hides the rope and stops recalculation outside builder mode.
			Finish();
			readyToRecalculate = false;
		}

		private void wheelsChanged()
		{
			// Deferred to the next input pass, where recalculate runs once.
			needToRecalculate = true;
		}
	}
}
