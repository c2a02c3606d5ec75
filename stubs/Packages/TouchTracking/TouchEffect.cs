// Stand-in for the TouchTracking effect (not served here). On a phone the platform side of the
// effect reports touches through OnTouchAction; here the stand-in phone does.
using Xamarin.Forms;

namespace TouchTracking
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled,
    }

    public class TouchActionEventArgs : System.EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }
        public TouchActionType Type { get; }
        public Point Location { get; }
        public bool IsInContact { get; }
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("TouchTracking.TouchEffect")
        {
        }

        public event TouchActionEventHandler TouchAction;

        public bool Capture { get; set; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
