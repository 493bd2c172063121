// Stand-in for the two DragonBones types the checkout's DragonBones.cs names but does not hold:
// WorldClock (the clock an IAnimatable is driven by) and EventObject (the argument of its event
// listeners). No animation runs in this program; they hold nothing.
namespace DragonBones
{
    public class WorldClock
    {
    }

    public class EventObject
    {
    }
}
