/*
 * Checks that ValueChangeTracker returns the latest change at or before a given time, and that
 * RemoveToTime used on a CheckpointState rewinds its changes.
 */
using Xunit;

namespace Game.Tests
{
    public class ValueChangeTrackerTests
    {
        [Fact]
        public void GetValueReturnsTheLastChangeAtOrBeforeTheTime()
        {
            // "A" is the initial value and the change to "B" happens at time 2. A lookup at 1.9
            // gives "A", while a lookup at exactly 2 gives "B", so the boundary is inclusive.
            var t = new ValueChangeTracker<string>("A");
            t.AddChange(2f, "B");
            Assert.Equal("A", t.GetValue(1.9f));
            Assert.Equal("B", t.GetValue(2f));
            // A tracker built without an initial value returns null for string lookups.
            Assert.Null(new ValueChangeTracker<string>().GetValue(5f));
        }

        [Fact]
        public void ACheckpointStateRewoundToATimeKeepsTheChangesUpToItAndDropsLaterOnes()
        {
            var state = new CheckpointState { scriptEnabledChanges = new ValueChangeTracker<bool>(true) };
            state.scriptEnabledChanges.AddChange(2f, false);
            state.scriptEnabledChanges.AddChange(3f, true);
            // RemoveToTime(2) keeps the initial entry and the change at time 2, and drops the
            // change at time 3. That leaves two entries, so any later time reads false.
            state.scriptEnabledChanges.RemoveToTime(2f);
            Assert.Equal(2, state.scriptEnabledChanges.valueChanges.Count);
            Assert.False(state.scriptEnabledChanges.GetValue(10f));
        }
    }
}
