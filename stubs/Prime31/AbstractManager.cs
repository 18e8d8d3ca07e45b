// Stand-in for the Prime31 plug-ins (AbstractManager): the base of their manager components, all carried by
// one persistent "prime31" object that is made when a manager is first needed.
using System;
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
        static GameObject managerObject;

        public static void initialize(Type type)
        {
            if (FindObjectOfType(type) != null)
            {
                return;
            }
            if (!managerObject)
            {
                managerObject = new GameObject("prime31");
                DontDestroyOnLoad(managerObject);
            }
            managerObject.AddComponent(type);
        }
    }
}
