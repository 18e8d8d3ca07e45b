// Stand-in for the Unity engine (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): the bridge to the
// device's Java side, which is not here. Objects are made and disposed; calls do nothing and answer default
// values: an empty string, an empty array, or a fresh bridge object, so chained calls keep answering defaults.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Answer<FieldType>();
        }

        public void Dispose()
        {
        }

        static T Answer<T>()
        {
            Type type = typeof(T);
            if (type == typeof(string))
            {
                return (T)(object)"";
            }
            if (type.IsArray)
            {
                return (T)(object)Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
