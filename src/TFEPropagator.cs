using UnityEngine;


#region PROPAGATOR
public class TFEPropagator
{
    public interface ITFEPropagator<T>
    {
        void EventA();
        void EventA(int arg);
        void EventB();
        void EventB(int arg);
    }

    public enum Events
    {
        A,
        B
    }

    public enum PropagationType
    {
        Children
    }

    /// <summary>
    /// Calls EventA or EventB on every ITFEPropagator&lt;T&gt; found. T only selects the interface,
    /// so handlers that implement it for another T are skipped. GetComponentsInChildren includes
    /// originGO itself and only active objects.
    /// </summary>
    public static void Propagate<T>(GameObject originGO, PropagationType propagationType, Events ev)
    {
        // Children is the only propagation type; any other value does nothing.
        switch (propagationType)
        {
            case PropagationType.Children:
                var ITFEPropagatorsChildren = originGO.GetComponentsInChildren<ITFEPropagator<T>>();
                for (int i1 = 0; i1 < ITFEPropagatorsChildren.Length; i1++)
                {
                    switch (ev)
                    {
                        case Events.A:
                            ITFEPropagatorsChildren[i1].EventA();
                            break;
                        case Events.B:
                            ITFEPropagatorsChildren[i1].EventB();
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Same as the overload above, but forwards arg to EventA(int) or EventB(int).
    /// </summary>
    public static void Propagate<T>(GameObject originGO, PropagationType propagationType, Events ev, int arg)
    {
        switch (propagationType)
        {
            case PropagationType.Children:
                var ITFEPropagatorsChildren = originGO.GetComponentsInChildren<ITFEPropagator<T>>();
                for (int i1 = 0; i1 < ITFEPropagatorsChildren.Length; i1++)
                {
                    switch (ev)
                    {
                        case Events.A:
                            ITFEPropagatorsChildren[i1].EventA(arg);
                            break;
                        case Events.B:
                            ITFEPropagatorsChildren[i1].EventB(arg);
                            break;
                    }
                }
                break;
        }
    }
}
#endregion
