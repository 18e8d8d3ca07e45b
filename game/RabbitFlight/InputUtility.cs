/*
 * Touch-style queries answered with the legacy mouse API: the position comes from
 * Input.mousePosition, and down, held and up come from mouse button 0, so callers need not care
 * which device supplies them.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RabbitFlight
{
    public class InputUtility
    {
        public static Vector3 TouchPosition
        {
            get
            {
                return Input.mousePosition;
            }
        }

        public static bool IsTouchDown()
        {
            return Input.GetMouseButtonDown(0);
        }

        public static bool IsTouchHold()
        {
            return Input.GetMouseButton(0);
        }

        public static bool IsTouchUp()
        {
            return Input.GetMouseButtonUp(0);
        }
    }
}
