// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): a ScrollView and its vertical scroller, which keeps
// its value.
namespace UnityEngine.UIElements
{
    public class Scroller
    {
        public float value { get; set; }
    }

    public class ScrollView
    {
        public Scroller verticalScroller { get; } = new Scroller();
    }
}
