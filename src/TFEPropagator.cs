/*
 * Broadcasts event A or B to every component implementing ITFEPropagator<T> on a GameObject and
 * its children, with or without an int argument. The type argument only selects which closed
 * interface is searched, so Propagate<X> reaches only components implementing ITFEPropagator<X>.
 * Children is the only propagation type, and components receive the event in the order
 * GetComponentsInChildren returns them.
 */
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

    public static void Propagate<T>(GameObject originGO, PropagationType propagationType, Events ev)
    {
        switch (propagationType)
        {
            case PropagationType.Children:
                // Includes the origin object itself, and by default skips inactive children.
                var propagators = originGO.GetComponentsInChildren<ITFEPropagator<T>>();
                for (int i = 0; i < propagators.Length; i++)
                {
                    switch (ev)
                    {
                        case Events.A:
                            propagators[i].EventA();
                            break;
                        case Events.B:
                            propagators[i].EventB();
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Works the same way as the overload above, but calls the int overloads and passes arg
    /// unchanged.
    /// </summary>
    public static void Propagate<T>(GameObject originGO, PropagationType propagationType, Events ev, int arg)
    {
        switch (propagationType)
        {
            case PropagationType.Children:
                var propagators = originGO.GetComponentsInChildren<ITFEPropagator<T>>();
                for (int i = 0; i < propagators.Length; i++)
                {
                    switch (ev)
                    {
                        case Events.A:
                            propagators[i].EventA(arg);
                            break;
                        case Events.B:
                            propagators[i].EventB(arg);
                            break;
                    }
                }
                break;
        }
    }
}
#endregion
