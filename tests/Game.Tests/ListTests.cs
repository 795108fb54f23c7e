/*
 * Drives SlideList and its helpers through touch drags, snapping and direct calls, and checks
 * element order, positions, layers, events and clipping values. The List builder sets up a list,
 * fills it from a ListManager's items, and hooks its events into the shared events field. Drag
 * sends a touch through StandIn frames, converting world units with the drag observer's camera.
 * Each test turns its lists on after adding extra components or settings and runs a frame before
 * asserting, so the lists have been filled. The last test covers the plug-in GUI variants, which
 * have their own camera and drag observer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ListTests : GameTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this list starts empty every time. The
        /// handlers added in List append entries in the order the events are raised.
        /// </summary>
        readonly List<string> events = new List<string>();

        // A list of the given mode in front of the GUI camera, filled by a ListManager from items 8 x 3 in size
        // (Item0, Item1, ... but created in reverse order); each item holds an ex2D plane.
        SlideList List(int items, SlideList.SnapMode snap, SlideList.SlideMode slide, SlideList.ElementMovementBounds bounds, bool camera = true)
        {
            // Tests that build several lists pass camera: false for all but the first, so only one
            // GUI camera exists.
            if (camera) Gui.Camera();
            var go = new GameObject("List") { layer = LayerMask.NameToLayer("GUI") };
            go.SetActive(false);
            SlideList list = go.AddComponent<SlideList>();
            // A visible area 10 wide, so on a paged list each page is 10 apart, as the first
            // test's 0, 10, 20 shows.
            list.visibleArea = new Vector2(10f, 4f);
            list.snapMode = snap;
            list.slideMode = slide;
            list.movementBounds = bounds;
            list.direction = Direction.Forward;
            var manager = new GameObject("Items").AddComponent<ListManager>();
            manager.list = list;
            // Items are created from the last down. The first test still expects the list order
            // Item0, Item1, Item2.
            for (int i = items - 1; i >= 0; i--)
            {
                var item = new GameObject("Item" + i);
                item.transform.parent = manager.transform;
                // Items are 3 wide on rotation-bounded lists and 8 wide otherwise. The widths set
                // the clamping and wheel positions checked below.
                item.AddComponent<BoundsObject>().bounds = new Bounds(Vector3.zero, new Vector3(bounds == SlideList.ElementMovementBounds.Rotation ? 3f : 8f, 3f, 1f));
                new GameObject("Plane").AddComponent<exPlane>().transform.parent = item.transform;
            }
            // The handlers are hooked before the list is activated, so the events raised while
            // filling it are recorded.
            list.ListCreated += () => events.Add("created");
            list.ElementAdded += e => events.Add("added " + e.name);
            list.BeginMove += () => events.Add("begin");
            list.FocusChange += e => events.Add("focus " + e.name);
            return list;
        }

        // A finger drags across the list by dx world units in steps of step units a frame.
        static void Drag(float dx, float step, float y = 0f)
        {
            Camera cam = DragObserver.Instance.Cam;
            Vector3 at = new Vector3(0f, y, 0f);
            // Touch id 3 goes down at the start point, and each step moves it and runs one frame.
            // Small steps read as a slow drag and large ones as a flick.
            StandIn.TouchDown(3, cam.WorldToScreenPoint(at));
            StandIn.Frame();
            // The 1E-4 tolerance covers rounding when the steps are summed: ninety additions of
            // -0.1 may not land exactly on -9, and without it one extra step could be taken.
            for (float moved = 0f; Mathf.Abs(moved) < Mathf.Abs(dx) - 1E-4f; moved += step)
            {
                at.x += step;
                StandIn.TouchMove(3, cam.WorldToScreenPoint(at));
                StandIn.Frame();
            }
            StandIn.TouchUp(3);
            StandIn.Frame();
        }

        [Fact]
        public void APagedListIsFilledFromItsItemsAndDraggedOrFlickedToTheNextPage()
        {
            SlideList list = List(3, SlideList.SnapMode.CurrentPage, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.ListBounds);
            // The hider leaves only the focused page on the GUI layer and moves the rest to
            // GUIInvisible.
            list.gameObject.AddComponent<SlideListElementHider>();
            list.gameObject.SetActive(true);
            StandIn.Frame();
            // Distinct drops repeated entries. Elements are added first, then the list is created,
            // then Item0 takes focus.
            Assert.Equal(new[] { "added Item0", "added Item1", "added Item2", "created", "focus Item0" }, events.Distinct());
            Assert.Equal(new[] { 0f, 10f, 20f }, list.elements.Select(e => e.transform.localPosition.x));
            Assert.Equal(new[] { "GUI", "GUIInvisible", "GUIInvisible" }, list.elements.Select(e => LayerMask.LayerToName(e.gameObject.layer)));
            events.Clear();

            // A slow 9-unit drag, 90 steps of 0.1, ends past the middle of the page, so the list
            // snaps to page 1 at -10.
            Drag(-9f, -0.1f);
            StandIn.RunFor(1f);
            Assert.Equal(new[] { "begin", "focus Item1" }, events);
            Assert.Equal(-10f, list.parent.localPosition.x, 3);
            Assert.Equal(new[] { "GUIInvisible", "GUI", "GUIInvisible" }, list.elements.Select(e => LayerMask.LayerToName(e.gameObject.layer)));

            // A 2-unit drag in two 1-unit steps is a flick, and it still turns a page, to -20.
            Drag(-2f, -1f);
            StandIn.RunFor(1f);
            Assert.Equal(-20f, list.parent.localPosition.x, 3);
            // At the last page a further drag springs back, leaving the list at -20.
            Drag(-6f, -0.1f);
            StandIn.RunFor(1f);
            Assert.Equal(-20f, list.parent.localPosition.x, 3);
            Assert.Equal("focus Item2", events.Last());
            // While the list moves every item shows.
            list.SwitchToElementByOne(-1);
            Assert.True(list.elements.All(e => e.gameObject.layer == LayerMask.NameToLayer("GUI")));
        }

        [Fact]
        public void SetCurrentElementJumpsOrSlidesToAPageAndReselectingTheCurrentOneDoesNothing()
        {
            SlideList list = List(3, SlideList.SnapMode.CurrentPage, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.ListBounds);
            list.gameObject.SetActive(true);
            StandIn.Frame();
            events.Clear();
            list.SetCurrentElement(2, false);
            // Passing false jumps to the page at once: the position is already -20 before any
            // frame runs, and begin and focus are raised.
            Assert.Equal(-20f, list.parent.localPosition.x);
            Assert.Equal(new[] { "begin", "focus Item2" }, events);
            // Stepping by one slides instead, reaching -10 within 1 s.
            list.SwitchToElementByOne(-1);
            StandIn.RunFor(1f);
            Assert.Equal(-10f, list.parent.localPosition.x, 3);
            Assert.Equal("focus Item1", events.Last());
            events.Clear();
            // Selecting the element that is already current raises no events.
            list.SetCurrentElement(list.elements[1]);
            StandIn.RunFor(0.5f);
            Assert.Empty(events);
        }

        [Fact]
        public void AFreeWheelListMovesItsItemsWithTheFingerAndWrapsThemAroundAndTakesNoDragOnceCleared()
        {
            SlideList list = List(8, SlideList.SnapMode.None, SlideList.SlideMode.Wheel, SlideList.ElementMovementBounds.Rotation);
            list.gameObject.SetActive(true);
            StandIn.Frame();
            // The first item starts at the left edge, with the last items wrapped round before it, parked out of view.
            Assert.Equal(new[] { "Item5", "Item6", "Item7", "Item0", "Item1", "Item2", "Item3", "Item4" }, list.elements.Select(e => e.name));
            Assert.Equal(new[] { -6.5f, -6.5f, -6.5f, -3.5f, 0.5f, 4.5f, 6.5f, 6.5f }, list.elements.Select(e => e.transform.localPosition.x));
            // Item2 started at 4.5 and moves 8 to -3.5. The current element is the one nearest the
            // centre: Item3, at 0.5.
            Drag(-8f, -0.2f);
            StandIn.RunFor(1f);
            Assert.Equal(-3.5f, list.elements.First(e => e.name == "Item2").transform.localPosition.x, 3);
            Assert.Equal("Item3", list.elements[list.CalculateCurrentElement()].name);
            // After a total shift of -20, Item6 (20.5 at the start) sits at 0.5 and is current.
            // Item0 to Item2 have wrapped to the end of the list.
            Drag(-12f, -0.2f);
            StandIn.RunFor(1f);
            Assert.Equal("Item6", list.elements[list.CalculateCurrentElement()].name);
            Assert.Equal(new[] { "Item0", "Item1", "Item2" }, list.elements.Skip(5).Select(e => e.name));
            // Element 7 is Item2. Its raw position of 4.5 - 20 = -15.5 plus one full wrap of 8
            // items x 4 = 32 gives 16.5.
            Assert.Equal(16.5f, list.elementData[7].currentLocalPosition.x, 3);
            // Once cleared, the list is empty and a later drag adds nothing back.
            list.ClearList();
            Drag(-4f, -0.2f);
            StandIn.RunFor(0.5f);
            Assert.Empty(list.elements);
        }

        [Fact]
        public void AFreeListWithListBoundsDragsAndClampsAndAnEmptyListOrAWheelWithoutBlockersTakesADrag()
        {
            SlideList free = List(3, SlideList.SnapMode.None, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.ListBounds);
            SlideList empty = List(0, SlideList.SnapMode.CurrentPage, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.Rotation, camera: false);
            SlideList wheel = List(8, SlideList.SnapMode.None, SlideList.SlideMode.Wheel, SlideList.ElementMovementBounds.Rotation, camera: false);
            // The three lists are stacked at y 6, 0 and -6, so a drag at a given height touches
            // only one of them.
            empty.transform.position = new Vector3(0f, 6f, 0f);
            wheel.transform.position = new Vector3(0f, -6f, 0f);
            // With no blocking colliders and no sizing to the visible area, the wheel takes its
            // drags through its own collider, set to 10 x 4 here.
            wheel.createBlockingColliders = wheel.matchColliderToVisibleArea = false;
            wheel.GetComponent<BoxCollider>().size = new Vector3(10f, 4f, 0f);
            foreach (SlideList list in new[] { free, empty, wheel }) list.gameObject.SetActive(true);
            StandIn.Frame();
            events.Clear();
            // The free list runs from its first item's edge at the left (-1) to its last item's at the right (-19).
            Assert.Equal(-1f, free.parent.localPosition.x);
            Drag(-5f, -0.5f);
            StandIn.RunFor(1f);
            Assert.Equal(-6f, free.parent.localPosition.x, 3);
            Assert.Equal("begin", events.First());
            // A 30-unit drag is clamped at -19.
            Drag(-30f, -1f);
            StandIn.RunFor(1f);
            Assert.Equal(-19f, free.parent.localPosition.x, 3);
            // Dragging over the empty list changes nothing, while the wheel's 4-unit drag moves
            // Item1 from 0.5 to -3.5.
            Drag(-5f, -0.5f, 6f);
            Drag(-4f, -0.5f, -6f);
            StandIn.RunFor(1f);
            Assert.Equal(-3.5f, wheel.elements.First(e => e.name == "Item1").transform.localPosition.x, 3);
        }

        [Fact]
        public void ListClippingWritesTheListsRectangleIntoItsMaterialsWhenItChanges()
        {
            SlideList list = List(1, SlideList.SnapMode.CurrentPage, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.ListBounds);
            var material = new Material(Shader.Find("Standard"));
            ListClipping clipping = list.gameObject.AddComponent<ListClipping>();
            clipping.list = list;
            clipping.elementMaterials = new[] { material };
            list.transform.position = new Vector3(2f, 3f, 0f);
            list.gameObject.SetActive(true);
            StandIn.Frame();
            // _ClipRect holds the list's position (2, 3) followed by its visible area (10, 4).
            Assert.Equal(new Vector4(2f, 3f, 10f, 4f), material.GetVector("_ClipRect"));
            // The rectangle is rewritten on the next frame after VisibleArea changes.
            list.VisibleArea = new Vector2(6f, 4f);
            StandIn.Frame();
            Assert.Equal(new Vector4(2f, 3f, 6f, 4f), material.GetVector("_ClipRect"));
        }

        [Fact]
        public void ElementClippingTakesTheAddedItemsPlanesAndWaitsForTheCameraWhenItComesLater()
        {
            SlideList list = List(2, SlideList.SnapMode.CurrentPage, SlideList.SlideMode.Together, SlideList.ElementMovementBounds.ListBounds, camera: false);
            list.gameObject.AddComponent<ListElementClipping>();
            list.gameObject.SetActive(true);
            StandIn.Frame();
            // With no camera yet, ListElementClipping adds no exClipping.
            Assert.Null(list.GetComponent<exClipping>());
            Gui.Camera();
            StandIn.Frame();
            // Once a camera exists, the next frame adds exClipping holding the two items' planes,
            // with the visible width of 10.
            exClipping clipping = list.GetComponent<exClipping>();
            Assert.Equal(2, clipping.planes.Count);
            Assert.Equal(10f, clipping.width);
            // Width and height follow VisibleArea at once, without a frame.
            list.VisibleArea = new Vector2(6f, 2f);
            Assert.Equal(6f, clipping.width);
            Assert.Equal(2f, clipping.height);
        }

        [Fact]
        public void ThePluginGuiListIsFilledInHierarchyOrderAndStretchedToItsOwnScreen()
        {
            // The game's GUI and the plug-in GUI each keep their own drag observer; the placement manager, awake
            // before either, takes the game's camera when it is asked for it.
            new GameObject("Placement").AddComponent<PlacementManager>();
            // The game's GUI camera, returned by the placement manager and by
            // DragObserver.Instance even after the plug-in observer appears.
            Camera gui = Gui.Camera();
            var cam = new GameObject("PMGUICamera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5f;
            // The plug-in camera's orthographic size of 5 sets the world width its list is
            // stretched to.
            cam.gameObject.AddComponent<DragObserverPMGUI>();
            SlideListPMGUI list = new GameObject("PMList").AddComponent<SlideListPMGUI>();
            var manager = new GameObject("PMItems");
            // The items stay inactive until the list is in place, so filling happens when the
            // manager is activated.
            manager.SetActive(false);
            ListManagerPMGUI fill = manager.AddComponent<ListManagerPMGUI>();
            fill.list = list;
            fill.matchListWidthToScreen = true;
            fill.widthMargin = 1f;
            // Created as B and then A, and kept in that hierarchy order.
            foreach (string name in new[] { "B", "A" })
            {
                var item = new GameObject(name);
                item.transform.parent = manager.transform;
                new GameObject("Icon").AddComponent<MeshRenderer>().transform.parent = item.transform;
            }
            Assert.Same(gui, PlacementManager.Instance.Cam);
            manager.SetActive(true);
            StandIn.Frame();
            // At size 5 and the 1280 x 720 ratio used in the expected value, the screen is 5 x
            // 1280 / 720 x 2 ≈ 17.78 wide. Less a 1-unit margin on each side, that gives ≈ 15.78.
            Assert.Equal(5f * 1280f / 720f * 2f - 2f, list.VisibleArea.x, 3);
            Assert.Same(gui, DragObserver.Instance.Cam);
            Assert.Equal(new[] { "B", "A" }, list.elements.Select(e => e.name));
            // The second item is placed one list width along, so each item fills one screen's
            // width of the list.
            Assert.Equal(list.VisibleArea.x, list.elements[1].transform.localPosition.x, 3);
            Assert.Equal(Vector2.one, list.elements[0].Size);
        }
    }
}
