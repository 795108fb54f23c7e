using Xunit;

namespace Game.Tests
{
    public class ValueChangeTrackerTests
    {
        [Fact]
        public void GetValueReturnsTheLastChangeAtOrBeforeTheTime()
        {
            var t = new ValueChangeTracker<string>("A");
            t.AddChange(2f, "B");
            Assert.Equal("A", t.GetValue(1.9f));
            Assert.Equal("B", t.GetValue(2f));
            Assert.Null(new ValueChangeTracker<string>().GetValue(5f));
        }

        [Fact]
        public void RemoveToTimeKeepsChangesAtTheCutAndDropsLaterOnes()
        {
            var t = new ValueChangeTracker<int>(1);
            t.AddChange(2f, 2);
            t.AddChange(3f, 3);
            t.RemoveToTime(2f);
            Assert.Equal(2, t.valueChanges.Count);
            Assert.Equal(2, t.GetValue(10f));
        }
    }
}
