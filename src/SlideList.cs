/*
 * Implements a touch-dragged list that lays out ListElement children along one axis and eases them
 * toward a target position every frame. Drag events from ObserverCollider components on the list
 * and on each element move desiredPosition, and Update eases currentPosition toward it. It then
 * either moves one shared parent transform (Together) or places, scales and wraps each element
 * itself (Wheel). On release the target is snapped to an element or clamped to bounds computed as
 * elements are added, and FocusChange fires once the list settles. elements and elementData are
 * parallel lists that must stay index-aligned, including when the wheel reorders them.
 */
using System;
using System.Collections.Generic;
using Performance;
using UnityEngine;
using ParkingGame;

/// <summary>
/// BoxCol and SetupColliders read these two components without null checks, so both are required on
/// the same object.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(ObserverCollider))]
public class SlideList : StoringMonoBehaviour
{
	/// <summary>
	/// Together moves one parent transform for all elements; Wheel positions each element on its
	/// own and moves elements from one end to the other.
	/// </summary>
	public enum SlideMode { Together, Wheel };
	/// <summary>
	/// CurrentPage snaps to a whole element on release; None only pulls the target back inside the
	/// bounds.
	/// </summary>
	public enum SnapMode { None, CurrentPage };
	/// <summary>
	/// ListBounds gives each element one visibleArea-long page and limits movement with
	/// sliderPositionMin/Max; Rotation packs elements by their sizes and finds the current one by
	/// distance from the centre.
	/// </summary>
	public enum ElementMovementBounds { ListBounds, Rotation };

	#region SerializedVariables
	
	/// <summary>
	/// Multiplier applied to a bound when the DesiredPosition setter finds a target past it; zero
	/// or less makes dragging and snapping bypass that setter.
	/// </summary>
	public float softBoundsLimit;
	public Alignment alignment;
	public Direction direction;
	public SnapMode snapMode = SnapMode.CurrentPage;
	public SlideMode slideMode;
	public ElementMovementBounds movementBounds;
	
	// Size
	public Vector2 visibleArea = new Vector2(175, 118); // The visible area of the list, in local units
	/// <summary>
	/// When set, the BoxCollider is resized to visibleArea in Awake and whenever VisibleArea
	/// changes.
	/// </summary>
	public bool matchColliderToVisibleArea = true;
	
	// Margin
	public float elementMargin = 1f;
	/// <summary>
	/// Local z given to each added element.
	/// </summary>
	public float depthElementOffset = -.2f;
	
	/// <summary>
	/// When set, Start builds two colliders covering the screen beyond each end of the list.
	/// </summary>
	public bool createBlockingColliders = true;
	/// <summary>
	/// Overwritten in Awake by CreateParent with a new child that holds all elements.
	/// </summary>
	public Transform parent;
	/// <summary>
	/// Wheel mode only: elements shrink as they move away from the centre.
	/// </summary>
	public bool scale;
	/// <summary>
	/// When set, Start and AddElementRange skip the automatic reset to the first element and the
	/// FocusChange call.
	/// </summary>
	public bool manuallySetFirstElement;
	/// <summary>
	/// Computed by SetMovementBlock; while false, all drag events are ignored.
	/// </summary>
	private bool hasEnoughElementsForMovement = false;

	/// <summary>
	/// Per-element layout record kept at the same index as its ListElement in elements; in Wheel
	/// mode currentLocalPosition is the logical position along the axis, which can differ from
	/// where the transform is parked.
	/// </summary>
	[Serializable]
	public class ElementData
	{
		public Vector3 currentLocalPosition;
		public Vector3 initialPosition;
		public Vector2 initialSize;
		public Vector3 initialScale;
	}
	
	public List<ListElement> elements = new List<ListElement>();
	public List<ElementData> elementData = new List<ElementData>();

	#endregion
	
	/// <summary>
	/// Lerp rate: the fraction of the remaining distance covered per real second, before Lerp
	/// clamps its factor at 1.
	/// </summary>
	float slideSpeedBase = 12f;
	/// <summary>
	/// Release speed, in units per real second, above which snapping moves one element from where
	/// the drag began instead of to the nearest one.
	/// </summary>
	float changeFingerVelocity = 30f;
	
	/// <summary>
	/// Axis index into Vector2/Vector3 for the list direction, taken from alignment.
	/// </summary>
	int intAlignment;
	/// <summary>
	/// Its sign decides whether successive elements are laid out toward positive or negative along
	/// the axis; it is negated for non-horizontal lists.
	/// </summary>
	int intDirection;

	private ObserverCollider observerCollider;
	private BoxCollider boxCollider;
	/// <summary>
	/// Null until CreateBlockers runs; SetBlockers returns early until then.
	/// </summary>
	private BoxCollider[] blockingColliders;
	private float listEdgeStart;
	private float listEdgeEnd;
	private float slideSpeed;
	/// <summary>
	/// Target the list eases toward; currentPosition is the eased value actually applied, and
	/// lastPosition is the currentPosition the wheel last laid elements out for.
	/// </summary>
	private Vector3 desiredPosition;
	private Vector3 lastPosition;
	private Vector3 currentPosition;
	private Vector3 offset;
	/// <summary>
	/// Last drag speed along the axis, used by ClampPositionToPage to detect a flick.
	/// </summary>
	private float fingerVelocity;
	private float fingerDistance;
	/// <summary>
	/// Result of CalculateCurrentElement when the drag began, the base for a one-element flick.
	/// </summary>
	private int startingFocusedElement;
	private float previousRealTime;
	private float realTime;
	private float desiredDistance;
	/// <summary>
	/// Limits for the target along the axis in ListBounds mode, set by SetMovementBounds from the
	/// newest element.
	/// </summary>
	private float sliderPositionMin;
	private float sliderPositionMax;
	private bool isMoving;
	/// <summary>
	/// Set after a release or a SetCurrentElement call so ApplyPositionLerp raises FocusChange once
	/// the list arrives.
	/// </summary>
	private bool isAutoAnimatingList;
	/// <summary>
	/// Set in Awake from DevicePerformance; blocks dragging and makes SetCurrentElement(int) jump
	/// without animation.
	/// </summary>
	private bool blockSlideWithOpenGL1;

	/// <summary>
	/// Setting through this property replaces a target beyond the ListBounds limits with the limit
	/// times softBoundsLimit; only the x component is examined. For example, with sliderPositionMin
	/// -350 and softBoundsLimit 1.1, an x of -400 becomes -385.
	/// </summary>
	public Vector3 DesiredPosition
	{
		get
		{
			return this.desiredPosition;
		}
		set
		{
			if (movementBounds == ElementMovementBounds.ListBounds)
			{
				if (value.x < this.sliderPositionMin)
				{
					value.x = this.sliderPositionMin * this.softBoundsLimit;
				}
				else if (value.x > this.sliderPositionMax)
				{
					value.x = this.sliderPositionMax * this.softBoundsLimit;
				}
			}
			this.desiredPosition = value;
		}
	}

	/// <summary>
	/// Lazily caches the object's collider as a BoxCollider; RequireComponent ensures one exists.
	/// </summary>
	public BoxCollider BoxCol
	{
		get
		{
			if (this.boxCollider == null)
			{
				this.boxCollider = (BoxCollider)base.collider;
			}
			return this.boxCollider;
		}
	}

	/// <summary>
	/// Setting a different value resizes the collider and blockers as configured and raises
	/// ListVisibleAreaChanged; an equal value does nothing.
	/// </summary>
	public Vector2 VisibleArea
	{
		get
		{
			return this.visibleArea;
		}
		set
		{
			if (this.visibleArea != value)
			{
				this.visibleArea = value;
				if (this.matchColliderToVisibleArea)
				{
					this.SetBoxCollider();
				}
				if (this.createBlockingColliders)
				{
					this.SetBlockers();
				}
				this.OnListVisibleAreaChanged(this.visibleArea);
			}
		}
	}

	/// <summary>
	/// True on any frame where ApplyPositionLerp is still easing toward the target.
	/// </summary>
	public bool IsAnimating { get; private set; }

	public event Action BeginMove;

	private void OnBeginMove()
	{
		// Copied to a local so the null check and the call see the same delegate.
		Action beginMove = this.BeginMove;
		if (beginMove != null)
		{
			beginMove();
		}
	}

	public event Action<ListElement> FocusChange;

	/// <summary>
	/// CalculateCurrentElement can return a negative page number in ListBounds mode, so its
	/// absolute value is used as the index into elements. Does nothing on an empty list or with no
	/// subscribers.
	/// </summary>
	public void OnFocusChange()
	{
		if (this.FocusChange != null && this.elements != null && this.elements.Count > 0)
		{
			this.FocusChange(this.elements[Mathf.Abs(this.CalculateCurrentElement())]);
		}
	}

	public event Action<ListElement> ElementAdded;

	private void OnElementAdded(ListElement listElement)
	{
		Action<ListElement> elementAdded = this.ElementAdded;
		if (elementAdded != null)
		{
			elementAdded(listElement);
		}
	}

	public event Action ElementRangeAdded;

	private void OnElementRangeAdded()
	{
		Action elementRangeAdded = this.ElementRangeAdded;
		if (elementRangeAdded != null)
		{
			elementRangeAdded();
		}
	}

	public event Action ListCleared;

	private void OnListCleared()
	{
		Action listCleared = this.ListCleared;
		if (listCleared != null)
		{
			listCleared();
		}
	}

	public event Action<Vector2> ListVisibleAreaChanged;

	private void OnListVisibleAreaChanged(Vector2 visibleArea)
	{
		Action<Vector2> listVisibleAreaChanged = this.ListVisibleAreaChanged;
		if (listVisibleAreaChanged != null)
		{
			listVisibleAreaChanged(visibleArea);
		}
	}

	public event Action ListCreated;

	private void OnListCreated()
	{
		Action listCreated = this.ListCreated;
		if (listCreated != null)
		{
			listCreated();
		}
	}

	/// <summary>
	/// SetIntEnums must run before anything reads intAlignment or intDirection; SetBoxCollider only
	/// uses visibleArea, so it may come first.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (this.matchColliderToVisibleArea)
		{
			this.SetBoxCollider();
		}
		this.CreateParent();
		this.SetIntEnums();
		this.blockSlideWithOpenGL1 = DevicePerformance.Instance.IsOpenGL1();
	}

	/// <summary>
	/// Collider events are hooked here, after every Awake; the blockers need the camera for the
	/// screen size, so they wait for CameraLoaded if it is not ready.
	/// </summary>
	private void Start()
	{
		this.SetupColliders();
		if (this.createBlockingColliders)
		{
			if (PlacementManager.Instance.Cam != null)
			{
				this.CreateBlockingColliders();
			}
			else
			{
				PlacementManager.Instance.CameraLoaded += this.HandleCameraLoaded;
			}
		}
		if (!this.manuallySetFirstElement)
		{
			this.OnFocusChange();
		}
	}

	/// <summary>
	/// Unsubscribes in case the camera never loaded; removing a handler that was not added has no
	/// effect.
	/// </summary>
	private void OnDestroy()
	{
		PlacementManager.Instance.CameraLoaded -= this.HandleCameraLoaded;
	}

	private void Update()
	{
		this.MoveList();
	}

	private void OnDrawGizmos()
	{
		Util.DrawRect(new Rect(base.transform.position.x - this.visibleArea.x / 2f, base.transform.position.y - this.visibleArea.y / 2f, this.visibleArea.x, this.visibleArea.y), Color.green, base.transform.position.z);
	}

	/// <summary>
	/// Runs at most once: it unsubscribes itself before building the blockers.
	/// </summary>
	private void HandleCameraLoaded()
	{
		PlacementManager.Instance.CameraLoaded -= this.HandleCameraLoaded;
		this.CreateBlockingColliders();
	}

	/// <summary>
	/// Records the start time and focused element so the first Moving event and a later flick have
	/// a base.
	/// </summary>
	protected virtual void HandleObserverColliderBeginMove(ObserverTouch touch)
	{
		if (this.blockSlideWithOpenGL1)
		{
			return;
		}
		if (!hasEnoughElementsForMovement)
		{
			return;
		}
		this.previousRealTime = Time.realtimeSinceStartup;
		this.isMoving = true;
		this.startingFocusedElement = this.CalculateCurrentElement();
		this.OnBeginMove();
	}

	/// <summary>
	/// Only the drag delta along the list axis is used. Velocity divides that delta by the real
	/// time since the previous event, e.g. 6 units over 0.02 s gives 300, far above
	/// changeFingerVelocity. With softBoundsLimit above zero the target goes through the
	/// DesiredPosition setter; otherwise it moves freely until release.
	/// </summary>
	protected virtual void HandleObserverColliderMoving(ObserverTouch touch)
	{
		if (this.blockSlideWithOpenGL1)
		{
			return;
		}
		if (!hasEnoughElementsForMovement)
		{
			return;
		}
		this.offset = Vector3.zero;
		this.offset[this.intAlignment] = touch.deltaWorldPosition[this.intAlignment];
		if (this.softBoundsLimit > 0f)
		{
			this.DesiredPosition = this.desiredPosition + this.offset;
		}
		else
		{
			this.desiredPosition += this.offset;
		}
		this.fingerVelocity = this.offset[this.intAlignment] / (Time.realtimeSinceStartup - this.previousRealTime);
		this.fingerDistance += this.offset[this.intAlignment];
		this.previousRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Snapping picks the final target; isAutoAnimatingList then lets ApplyPositionLerp raise
	/// FocusChange when the list settles.
	/// </summary>
	protected virtual void HandleObserverColliderEndMove(ObserverTouch touch)
	{
		if (this.blockSlideWithOpenGL1)
		{
			return;
		}
		if (!hasEnoughElementsForMovement)
		{
			return;
		}
		this.SnapList();
		this.isMoving = false;
		this.isAutoAnimatingList = true;
		this.fingerDistance = 0f;
	}

	/// <summary>
	/// Runs every frame: first eases currentPosition, then applies it to the elements.
	/// </summary>
	private void MoveList()
	{
		this.ApplyPositionLerp();
		this.MoveElements();
	}

	private void MoveElements()
	{
		if (this.slideMode != SlideMode.Together)
		{
			if (this.slideMode == SlideMode.Wheel)
			{
				this.MoveListAsWheel();
			}
		}
		else
		{
			this.MoveListTogether();
		}
	}

	/// <summary>
	/// CurrentPage snapping also clamps first; None only clamps, and only in ListBounds mode, so a
	/// Rotation list without snapping stays where it was released.
	/// </summary>
	private void SnapList()
	{
		if (this.snapMode != SnapMode.CurrentPage)
		{
			if (this.snapMode == SnapMode.None && this.movementBounds == ElementMovementBounds.ListBounds)
			{
				this.ClampPositionToBounds();
			}
		}
		else
		{
			this.ClampPositionToPage();
		}
	}

	/// <summary>
	/// Eases with a Lerp factor of real seconds since the last call times slideSpeed, so at 60
	/// frames per second about 0.2 of the remaining gap closes each frame, regardless of
	/// Time.timeScale. Within 0.05 units the position is set exactly, unless a finger is down.
	/// </summary>
	private void ApplyPositionLerp()
	{
		this.CalculateMovementSpeed();
		this.desiredDistance = Mathf.Abs(this.currentPosition[this.intAlignment] - this.desiredPosition[this.intAlignment]);
		this.IsAnimating = false;
		if (this.desiredDistance > 0.05f)
		{
			this.IsAnimating = true;
			this.currentPosition = Vector3.Lerp(this.currentPosition, this.desiredPosition, (Time.realtimeSinceStartup - this.realTime) * this.slideSpeed);
		}
		else if (!this.isMoving)
		{
			this.currentPosition = this.desiredPosition;
		}
		// FocusChange fires once per release or programmatic move, as soon as the list is within 2
		// units of the target, before easing fully ends.
		if (!this.isMoving && this.desiredDistance < 2f && this.isAutoAnimatingList)
		{
			this.isAutoAnimatingList = false;
			this.OnFocusChange();
		}
		// Stored every frame so the next step's factor covers only one frame.
		this.realTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Moves the single parent; the assignment is skipped when nothing changed.
	/// </summary>
	private void MoveListTogether()
	{
		if (this.parent.localPosition != this.currentPosition)
		{
			this.parent.localPosition = this.currentPosition;
		}
	}

	/// <summary>
	/// The parent is not moved in this mode; each element's logical position is shifted by the
	/// change since the last layout, and only elements overlapping the collider are placed there.
	/// Elements before the first visible one are parked just past the start edge, those after the
	/// last visible one just past the end edge. Elements are then wrapped between ends when one
	/// side has too many hidden, and the method calls itself once more so the reordered elements
	/// are laid out with a zero delta.
	/// </summary>
	private void MoveListAsWheel()
	{
		Vector3 listDelta = this.currentPosition - this.lastPosition;
		int firstVisible = -1;
		int lastVisible = -1;
		float halfLength = BoxCol.size[intAlignment] / 2f;
		float positionOffset = 0f;
		const float minScaleFactor = 0.3f;
		for (int i = 0; i < this.elements.Count; i++)
		{
			float scaleFactor = 1f;
			if (scale)
			{
				// With the parent fixed, this is the element's offset from the list centre.
				float distanceFromCentre = this.elementData[i].currentLocalPosition[this.intAlignment] + this.parent.localPosition[this.intAlignment];
				if (Mathf.Abs(distanceFromCentre) > 0f)
				{
					// Scale falls linearly with distance: with a 175-unit collider, an element
					// 87.5 units out gets 0.5, and anything below 0.3 is held at 0.3.
					scaleFactor = 1f - Mathf.Abs(distanceFromCentre) / this.BoxCol.size[this.intAlignment];
				}
				scaleFactor = Mathf.Clamp(scaleFactor, minScaleFactor, 1f);
				this.elements[i].transform.localScale = Vector3.Scale(new Vector3(scaleFactor, scaleFactor, 1f), this.elementData[i].initialScale);
				// Shrunken elements are drawn toward the centre by twice their size times the
				// square of the shrink: a 40-unit element at scale 0.5 moves 20 units inward.
				positionOffset = this.elementData[i].initialSize[this.intAlignment] * 2f * (1f - scaleFactor) * (1f - scaleFactor) * -Mathf.Sign(distanceFromCentre);
			}
			elementData[i].currentLocalPosition = elementData[i].currentLocalPosition + listDelta;
			// Once a visible element has been found, each later element is either placed or parked
			// past the end edge.
			if (firstVisible >= 0)
			{
				if (this.ElementShouldBeVisibleEnd(i, positionOffset, scaleFactor))
				{
					lastVisible = i;
					Vector3 localPosition = this.elementData[i].currentLocalPosition;
					localPosition[this.intAlignment] = this.elementData[i].currentLocalPosition[this.intAlignment] + positionOffset;
					this.elements[i].transform.localPosition = localPosition;
				}
				else if (this.elements[i].transform.localPosition[this.intAlignment] != halfLength + this.elementData[i].initialSize[this.intAlignment] / 2f)
				{
					Vector3 localPosition = this.elementData[i].currentLocalPosition;
					localPosition[this.intAlignment] = halfLength + this.elementData[i].initialSize[this.intAlignment] / 2f;
					this.elements[i].transform.localPosition = localPosition;
				}
			}
			else if (this.ElementShouldBeVisibleStart(i, positionOffset, scaleFactor))
			{
				firstVisible = i;
				if (this.ElementShouldBeVisibleEnd(i, positionOffset, scaleFactor))
				{
					Vector3 localPosition = this.elementData[i].currentLocalPosition;
					localPosition[this.intAlignment] = this.elementData[i].currentLocalPosition[this.intAlignment] + positionOffset;
					this.elements[i].transform.localPosition = localPosition;
				}
			}
			else if (this.elements[i].transform.localPosition[this.intAlignment] != -halfLength - this.elementData[i].initialSize[this.intAlignment] / 2f)
			{
				Vector3 localPosition = this.elementData[i].currentLocalPosition;
				localPosition[this.intAlignment] = -halfLength - this.elementData[i].initialSize[this.intAlignment] / 2f;
				this.elements[i].transform.localPosition = localPosition;
			}
		}
		// hiddenImbalance is the number of hidden elements before the first visible one minus the
		// number after the last visible one. When one side holds more than two extra, about half of
		// that excess is moved to the other end, so the wheel never runs out of elements on either
		// side.
		int hiddenImbalance = firstVisible + 1 - (this.elements.Count - lastVisible);
		bool wrapped = false;
		if (hiddenImbalance > 2)
		{
			// Moves the front element and its data to the back, parks it past the end edge, and
			// sets its logical position one margin after the previous last element. For an
			// imbalance of 4 the loop runs 3 times, as j goes from 0 to 2.
			for (int j = 0; j <= hiddenImbalance / 2; j++)
			{
				ListElement wrappedElement = this.elements[0];
				this.elements.RemoveAt(0);
				this.elements.Add(wrappedElement);
				ElementData wrappedData = this.elementData[0];
				Vector3 localPosition = wrappedElement.transform.localPosition;
				localPosition[this.intAlignment] = halfLength + wrappedData.initialSize[this.intAlignment] / 2f;
				wrappedElement.transform.localPosition = localPosition;
				this.elementData.RemoveAt(0);
				this.elementData.Add(wrappedData);
				ElementData previousData = this.elementData[this.elementData.Count - 2];
				wrappedData.currentLocalPosition[this.intAlignment] = previousData.currentLocalPosition[this.intAlignment] + previousData.initialSize[this.intAlignment] / 2f + wrappedData.initialSize[this.intAlignment] / 2f + this.elementMargin;
			}
			wrapped = true;
		}
		else if (hiddenImbalance < -2)
		{
			// Mirror of the loop above: the back element goes to the front, parked past the start
			// edge, one margin before the old first element.
			for (int k = 0; k <= -hiddenImbalance / 2; k++)
			{
				int index = this.elements.Count - 1;
				ListElement wrappedElement = this.elements[index];
				this.elements.RemoveAt(index);
				this.elements.Insert(0, wrappedElement);
				ElementData wrappedData = this.elementData[index];
				Vector3 localPosition = wrappedElement.transform.localPosition;
				localPosition[this.intAlignment] = -halfLength - wrappedData.initialSize[this.intAlignment] / 2f;
				wrappedElement.transform.localPosition = localPosition;
				this.elementData.RemoveAt(index);
				this.elementData.Insert(0, wrappedData);
				ElementData nextData = this.elementData[1];
				wrappedData.currentLocalPosition[this.intAlignment] = nextData.currentLocalPosition[this.intAlignment] - nextData.initialSize[this.intAlignment] / 2f - wrappedData.initialSize[this.intAlignment] / 2f - this.elementMargin;
			}
			wrapped = true;
		}
		// Updated before recursing so the second pass shifts nothing and only lays out the
		// reordered elements.
		this.lastPosition = this.currentPosition;
		if (wrapped)
		{
			this.MoveListAsWheel();
		}
	}

	/// <summary>
	/// True when the element's scaled far edge, with a 0.1 tolerance, reaches the collider's start
	/// edge.
	/// </summary>
	private bool ElementShouldBeVisibleStart(int elementIndex, float elementPositionOffset, float elementScaleFactor)
	{
		float halfSize = this.elementData[elementIndex].initialSize[this.intAlignment] / 2f * elementScaleFactor;
		return this.elementData[elementIndex].currentLocalPosition[this.intAlignment] + elementPositionOffset + halfSize + 0.1f >= -(this.BoxCol.size[this.intAlignment] / 2f);
	}

	/// <summary>
	/// True when the element's scaled near edge, with a 0.1 tolerance, lies before the collider's
	/// end edge.
	/// </summary>
	private bool ElementShouldBeVisibleEnd(int elementIndex, float elementPositionOffset, float elementScaleFactor)
	{
		float halfSize = this.elementData[elementIndex].initialSize[this.intAlignment] / 2f * elementScaleFactor;
		return this.elementData[elementIndex].currentLocalPosition[this.intAlignment] + elementPositionOffset - halfSize - 0.1f <= this.BoxCol.size[this.intAlignment] / 2f;
	}

	/// <summary>
	/// slideSpeed always ends up equal to slideSpeedBase.
	/// </summary>
	private void CalculateMovementSpeed()
	{
		this.PositionOutOfBoundsDistance(this.desiredPosition);
		this.slideSpeed = this.slideSpeedBase;
	}

	/// <summary>
	/// Distance the position lies beyond the ListBounds limits along the axis; zero inside them or
	/// in Rotation mode.
	/// </summary>
	private float PositionOutOfBoundsDistance(Vector3 position)
	{
		if (this.movementBounds == ElementMovementBounds.ListBounds)
		{
			if (position[this.intAlignment] < this.sliderPositionMin)
			{
				return Mathf.Abs(this.sliderPositionMin - position[this.intAlignment]);
			}
			if (position[this.intAlignment] > this.sliderPositionMax)
			{
				return Mathf.Abs(this.sliderPositionMax - position[this.intAlignment]);
			}
		}
		return 0f;
	}

	/// <summary>
	/// Pulls the target exactly onto the nearer limit and returns true if it was outside;
	/// ClampPositionToPage uses the return to skip page snapping in that case.
	/// </summary>
	private bool ClampPositionToBounds()
	{
		if (this.movementBounds == ElementMovementBounds.ListBounds)
		{
			if (this.desiredPosition[this.intAlignment] < this.sliderPositionMin)
			{
				this.desiredPosition[this.intAlignment] = this.sliderPositionMin;
				return true;
			}
			if (this.desiredPosition[this.intAlignment] > this.sliderPositionMax)
			{
				this.desiredPosition[this.intAlignment] = this.sliderPositionMax;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Without a flick the target is the nearest element. With a flick in ListBounds mode it is one
	/// step from the starting element, its sign flipped so it can be clamped to 0..Count-1 and then
	/// restored: with intDirection 1, start -2 and positive velocity, -1 becomes 1, stays 1,
	/// returns to -1, a target of -175 for a 175-wide area. In Rotation mode the step is not
	/// clamped.
	/// </summary>
	private void ClampPositionToPage()
	{
		if (!this.ClampPositionToBounds())
		{
			int element = this.CalculateCurrentElement();
			if (Mathf.Abs(this.fingerVelocity) > this.changeFingerVelocity)
			{
				if (this.movementBounds == ElementMovementBounds.ListBounds)
				{
					element = this.startingFocusedElement + (int)Mathf.Sign(this.fingerVelocity);
					int sign = (int)Mathf.Sign(-this.intDirection);
					element = Mathf.Clamp(element * sign, 0, this.elements.Count - 1) * sign;
				}
				else
				{
					element = this.startingFocusedElement + (int)Mathf.Sign(this.fingerVelocity) * -this.intDirection;
				}
			}
			this.desiredPosition[this.intAlignment] = this.CalculateDesiredPositionForElement(element);
			// Reassigning through the property applies the soft-limit rule to the snapped target.
			if (this.softBoundsLimit > 0f)
			{
				this.DesiredPosition = this.desiredPosition;
			}
		}
	}

	/// <summary>
	/// Called after each add with the new element's position along the axis. With CurrentPage the
	/// range spans 0 and minus that position, e.g. three 175-wide pages with intDirection 1 give
	/// -350 to 0. With None the limits put the outer edges of the first and last elements on the
	/// edges of the visible area.
	/// </summary>
	private void SetMovementBounds(float lastElementPosition)
	{
		if (this.snapMode != SnapMode.CurrentPage)
		{
			if (this.snapMode == SnapMode.None)
			{
				if (this.intDirection < 0)
				{
					this.sliderPositionMin = this.VisibleArea[this.intAlignment] / 2f + this.intDirection * this.elements[0].Size[this.intAlignment] / 2f;
					this.sliderPositionMax = -lastElementPosition - this.VisibleArea[this.intAlignment] / 2f - this.intDirection * this.elements[this.elements.Count - 1].Size[this.intAlignment] / 2f;
					return;
				}
				this.sliderPositionMax = -this.VisibleArea[this.intAlignment] / 2f + this.intDirection * this.elements[0].Size[this.intAlignment] / 2f;
				this.sliderPositionMin = -lastElementPosition + this.VisibleArea[this.intAlignment] / 2f - this.intDirection * this.elements[this.elements.Count - 1].Size[this.intAlignment] / 2f;
			}
		}
		else if (this.intDirection < 0)
		{
			this.sliderPositionMax = -lastElementPosition;
			this.sliderPositionMin = 0f;
		}
		else
		{
			this.sliderPositionMax = 0f;
			this.sliderPositionMin = -lastElementPosition;
		}
	}

	/// <summary>
	/// CurrentPage allows dragging with two or more elements.
	/// </summary>
	private void SetMovementBlock()
	{
		if (this.snapMode != SnapMode.CurrentPage)
		{
			if (this.snapMode == SnapMode.None)
			{
				if (this.elements.Count > 0)
				{
					ListElement listElement = this.elements[0];
					ListElement listElement2 = this.elements[this.elements.Count - 1];
					// A free list only allows dragging when the span from the first to the last
					// element, plus both of their sizes, is longer than the visible area.
					float span = Mathf.Abs (listElement.transform.localPosition[this.intAlignment] - listElement2.transform.localPosition[this.intAlignment]) + listElement.Size[intAlignment] + listElement2.Size[intAlignment];
					this.hasEnoughElementsForMovement = span > VisibleArea[intAlignment];
				}
				else
				{
					this.hasEnoughElementsForMovement = false;
				}
			}
		}
		else 
		{
			this.hasEnoughElementsForMovement = this.elements.Count > 1;
		}
	}

	/// <summary>
	/// In ListBounds mode returns the page nearest the target, negative when intDirection is
	/// positive: a target of -350 with a 175 area gives -2, so callers take its absolute value. In
	/// Rotation mode returns the index whose logical position is nearest the list centre, ties
	/// going to the lowest index; this path needs at least one element.
	/// </summary>
	public int CalculateCurrentElement()
	{
		if (this.movementBounds == ElementMovementBounds.ListBounds)
		{
			return Mathf.RoundToInt(this.desiredPosition[this.intAlignment] / this.visibleArea[this.intAlignment]);
		}
		int result = 0;
		float nearestDistance = Mathf.Abs(this.elementData[0].currentLocalPosition[this.intAlignment]);
		for (int i = 1; i < this.elementData.Count; i++)
		{
			if (Mathf.Abs(this.elementData[i].currentLocalPosition[this.intAlignment]) < nearestDistance)
			{
				result = i;
				nearestDistance = Mathf.Abs(this.elementData[i].currentLocalPosition[this.intAlignment]);
			}
		}
		return result;
	}

	/// <summary>
	/// ListBounds: the page index times the area, keeping its sign. Rotation: the list position
	/// that brings that element to the centre, e.g. currentPosition 10 and an element at 46 give
	/// -36, a shift of -46.
	/// </summary>
	private float CalculateDesiredPositionForElement(int elementIndex)
	{
		if (this.movementBounds == ElementMovementBounds.ListBounds)
		{
			return elementIndex * this.visibleArea[this.intAlignment];
		}
		return this.currentPosition[this.intAlignment] - this.elementData[Mathf.Abs(elementIndex)].currentLocalPosition[this.intAlignment];
	}

    /// <summary>
    /// Adds each element without resetting, raises ListCreated once, then resets to the first
    /// element and raises FocusChange unless manuallySetFirstElement is set.
    /// </summary>
    public void AddElementRange(List<ListElement> elementsToAdd)
    {
		foreach (ListElement element in elementsToAdd)
		{
            AddElementWithoutUpdating(element);
		}

        OnListCreated();


        if (!this.manuallySetFirstElement)
        {
            this.ResetSliderPlacement();
            this.OnFocusChange();
        }
    }

    /// <summary>
    /// ListBounds places the new element one visibleArea further per element already present, e.g.
    /// the third at 350 * intDirection for a 175 area. Rotation places it after the previous one by
    /// both half sizes plus the margin: previous at 0 with size 40, margin 1 and new size 30 gives
    /// 36 * intDirection.
    /// </summary>
    private void AddElementWithoutUpdating(ListElement element)
    {
        element.slideList = this;
        element.transform.parent = this.parent;
        Vector3 localPosition = Vector3.forward * this.depthElementOffset;
        if (this.movementBounds == ElementMovementBounds.Rotation)
        {
            if (this.elements.Count == 0)
            {
                localPosition[this.intAlignment] = 0f;
            }
            else
            {
                ElementData previousData = this.elementData[this.elementData.Count - 1];
                localPosition[this.intAlignment] = previousData.currentLocalPosition[this.intAlignment] + (previousData.initialSize[this.intAlignment] / 2f + this.elementMargin + element.Size[this.intAlignment] / 2f) * this.intDirection;
            }
        }
        else
        {
            localPosition[this.intAlignment] = this.visibleArea[this.intAlignment] * this.elements.Count * this.intDirection;
        }
        // Data is added just before the element so both lists are index-aligned before anything
        // below reads them.
        this.elementData.Add(new ElementData
        {
            initialPosition = localPosition,
            currentLocalPosition = localPosition,
            initialSize = element.Size,
            initialScale = element.transform.localScale
        });
        this.elements.Add(element);
        // Needs the element already in elements, since it reads the last one.
        this.SetMovementBounds(localPosition[this.intAlignment]);
        element.transform.localPosition = localPosition;
        // Reads the elements' transform positions, so it must follow the assignment above.
        this.SetMovementBlock();
        Util.MoveToLayer(element.transform, base.gameObject.layer);
        // Hooks the element's ObserverColliders so drags on it also move the list.
        this.SetUpelementsColliders(element);
        this.OnElementAdded(element);
    }

	/// <summary>
	/// Resets to the first element after the add without raising FocusChange.
	/// </summary>
	public void AddElement(ListElement element)
	{
		this.AddElementWithoutUpdating(element);
		this.ResetSliderPlacement();
	}

	/// <summary>
	/// Puts both current and target at the end of the range where the first element is shown, then
	/// applies it at once.
	/// </summary>
	private void ResetSliderPlacement()
	{
		if (this.intDirection < 0)
		{
			this.currentPosition[this.intAlignment] = this.sliderPositionMin;
			this.desiredPosition[this.intAlignment] = this.sliderPositionMin;
		}
		else
		{
			this.currentPosition[this.intAlignment] = this.sliderPositionMax;
			this.desiredPosition[this.intAlignment] = this.sliderPositionMax;
		}
		this.MoveList();
	}
	
	/// <summary>
	/// Animates unless the OpenGL 1 check in Awake was positive.
	/// </summary>
	public void SetCurrentElement(int element)
	{
		if (blockSlideWithOpenGL1)
		{
			SetCurrentElement(element, false);
		}
		else
		{
			SetCurrentElement(element, true);
		}
	}

	/// <summary>
	/// The index is clamped to the list and given the sign CalculateDesiredPositionForElement
	/// expects, e.g. index 2 with intDirection 1 becomes -2. With animate false the position is
	/// applied at once and FocusChange fires now; otherwise ApplyPositionLerp raises it on arrival.
	/// </summary>
	public void SetCurrentElement(int element, bool animate)
	{
		element = Mathf.Clamp(element, 0, this.elements.Count - 1) * -this.intDirection;
		this.desiredPosition[this.intAlignment] = this.CalculateDesiredPositionForElement(element);
		this.isAutoAnimatingList = true;
		if (this.softBoundsLimit > 0f)
		{
			this.DesiredPosition = this.desiredPosition;
		}
		this.OnBeginMove();
		if (!animate)
		{
			this.currentPosition[this.intAlignment] = this.desiredPosition[this.intAlignment];
			this.MoveElements();
			this.OnFocusChange();
		}
	}
	
	/// <summary>
	/// Does nothing when the element is not in the list or is already current.
	/// </summary>
	public void SetCurrentElement(ListElement element, bool animate = true)
	{
		int index = this.elements.IndexOf(element);
		int current = Mathf.Abs(this.CalculateCurrentElement());
		if (index >= 0 && index != current)
		{
			this.SetCurrentElement(index, animate);
		}
	}

	/// <summary>
	/// Moves one element from the current one; the sign of direction picks the way, with 0 counting
	/// as positive, and SetCurrentElement's clamp stops at either end.
	/// </summary>
	public void SwitchToElementByOne(int direction)
	{
		this.SetCurrentElement(Mathf.Abs(this.CalculateCurrentElement()) + (int)Mathf.Sign(direction));
	}

	/// <summary>
	/// Resets positions to 0 and empties both lists; the element objects stay under parent, and
	/// DisconnectElementsColliders is what unhooks their collider events.
	/// </summary>
	public void ClearList()
	{
		this.currentPosition[this.intAlignment] = 0f;
		this.desiredPosition[this.intAlignment] = 0f;
		this.elements.Clear();
		this.elementData.Clear();
		this.SetMovementBlock();
		this.MoveElements();
		this.OnListCleared();
	}

	/// <summary>
	/// Hooks every active ObserverCollider in the element's hierarchy.
	/// </summary>
	private void SetUpelementsColliders(ListElement element)
	{
		ObserverCollider[] componentsInChildren = element.GetComponentsInChildren<ObserverCollider>();
		foreach (ObserverCollider collider in componentsInChildren)
		{
			this.SetColliderEvents(collider);
		}
	}

	public void DisconnectElementsColliders(ListElement element)
	{
		ObserverCollider[] componentsInChildren = element.GetComponentsInChildren<ObserverCollider>();
		foreach (ObserverCollider collider in componentsInChildren)
		{
			this.RemoveColliderEvents(collider);
		}
	}

	/// <summary>
	/// Groups the two blockers under one child with an identity transform so their local
	/// coordinates match the list's.
	/// </summary>
	private void CreateBlockingColliders()
	{
		GameObject blockers = new GameObject("CollisionBlockers");
		blockers.transform.parent = base.transform;
		blockers.transform.localPosition = Vector3.zero;
		blockers.transform.localRotation = Quaternion.identity;
		blockers.transform.localScale = Vector3.one;
		this.CreateBlockers(blockers.transform);
		this.SetBlockers();
	}

	private void CreateBlockers(Transform parent)
	{
		this.blockingColliders = new BoxCollider[2];
		for (int i = 0; i < 2; i++)
		{
			// Each blocker gets an ObserverCollider as well and uses the list's layer.
			GameObject blocker = new GameObject("CollisionBlocker" + (i + 1), new Type[]
			{
				typeof(BoxCollider),
				typeof(ObserverCollider)
			});
			blocker.layer = base.gameObject.layer;
			blocker.transform.parent = parent;
			blocker.transform.localPosition = Vector3.zero;
			blocker.transform.localRotation = Quaternion.identity;
			blocker.transform.localScale = Vector3.one;
			this.blockingColliders[i] = blocker.GetComponent<BoxCollider>();
		}
	}

	/// <summary>
	/// Sizes each blocker to fill from one end of the collider to the screen edge along the axis,
	/// matching the collider's cross size. halfScreen is the orthographic half-height, turned into
	/// half-width for horizontal lists. For example, halfScreen 160, a list centred at 0 and a
	/// 175-long collider at scale 1 give two 72.5-long blockers. Collider values are divided by the
	/// transform's localScale on each axis.
	/// </summary>
	private void SetBlockers()
	{
		if (blockingColliders == null)
		{
			return;
		}

		Camera cam = PlacementManager.Instance.Cam;
		float halfScreen = cam.orthographicSize;
		if (this.alignment == Alignment.Horizontal)
		{
			halfScreen *= (PlacementManager.ScreenWidth / PlacementManager.ScreenHeight);
		}

		float listCentre = base.transform.localPosition[this.intAlignment] + this.BoxCol.center[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment];
		float firstBlockerLength = halfScreen - listCentre - this.BoxCol.size[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment] / 2f;
		float secondBlockerLength = halfScreen + listCentre - this.BoxCol.size[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment] / 2f;
		// The other of the two in-plane axes.
		int crossAxis = (this.intAlignment + 1) % 2;
		this.blockingColliders[0].size = new Vector3
		{
			[this.intAlignment] = firstBlockerLength,
			[crossAxis] = this.BoxCol.size[crossAxis] / this.BoxCol.transform.localScale[crossAxis]
		};
		this.blockingColliders[1].size = new Vector3
		{
			[this.intAlignment] = secondBlockerLength,
			[crossAxis] = this.BoxCol.size[crossAxis] / this.BoxCol.transform.localScale[crossAxis]
		};
		Vector3 blockerPosition = Vector3.zero;
		blockerPosition.z = -.9f;
		blockerPosition[this.intAlignment] = this.BoxCol.size[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment] / 2f + this.blockingColliders[0].size[this.intAlignment] / 2f + this.BoxCol.center[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment];
		blockerPosition[crossAxis] = this.BoxCol.center[crossAxis] / this.BoxCol.transform.localScale[crossAxis];
		this.blockingColliders[0].transform.localPosition = blockerPosition;
		blockerPosition[this.intAlignment] = -(this.BoxCol.size[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment] / 2f + this.blockingColliders[1].size[this.intAlignment] / 2f) + this.BoxCol.center[this.intAlignment] / this.BoxCol.transform.localScale[this.intAlignment];
		blockerPosition[crossAxis] = this.BoxCol.center[crossAxis] / this.BoxCol.transform.localScale[crossAxis];
		this.blockingColliders[1].transform.localPosition = blockerPosition;
	}

	/// <summary>
	/// Hooks the list's own ObserverCollider to the drag handlers.
	/// </summary>
	private void SetupColliders()
	{
		this.observerCollider = GetComponent<ObserverCollider>();
		this.observerCollider.cancelOnExitCollider = false;
		this.SetColliderEvents(this.observerCollider);
	}

	/// <summary>
	/// Keeps a drag alive when the finger leaves the collider and routes its three drag events to
	/// this list.
	/// </summary>
	private void SetColliderEvents(ObserverCollider collider)
	{
		collider.cancelOnExitCollider = false;
		collider.BeginMove += this.HandleObserverColliderBeginMove;
		collider.Moving += this.HandleObserverColliderMoving;
		collider.EndMove += this.HandleObserverColliderEndMove;
	}

	public void RemoveColliderEvents(ObserverCollider collider)
	{
		collider.BeginMove -= this.HandleObserverColliderBeginMove;
		collider.Moving -= this.HandleObserverColliderMoving;
		collider.EndMove -= this.HandleObserverColliderEndMove;
	}

	/// <summary>
	/// Sized to visibleArea in x and y with zero depth, centred on the object.
	/// </summary>
	private void SetBoxCollider()
	{
		this.BoxCol.size = new Vector3(this.visibleArea.x, this.visibleArea.y, 0f);
		this.BoxCol.center = Vector3.zero;
	}

	private void SetIntEnums()
	{
		this.intAlignment = (int)this.alignment;
		if (this.alignment == Alignment.Horizontal)
		{
			this.intDirection = (int)this.direction;
		}
		else
		{
			this.intDirection = -(int)this.direction;
		}
	}

	/// <summary>
	/// Creates the child that all elements are parented to and that Together mode moves.
	/// </summary>
	private void CreateParent()
	{
		this.parent = new GameObject("Parent")
		{
			transform =
			{
				parent = base.transform,
				localPosition = Vector3.zero
			}
		}.transform;
	}
}
