// Stand-in for the Prime31 plug-ins (ActionExtensions): fire() invokes an event only when it has listeners.
using System;

namespace Prime31
{
    public static class ActionExtensions
    {
        public static void fire<T>(this Action<T> handler, T param)
        {
            if (handler != null)
            {
                handler(param);
            }
        }
    }
}
