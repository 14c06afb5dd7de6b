// Stand-in for UnityEngine's Handheld and AndroidJavaClass/AndroidJavaObject (record what is asked; no device, no JVM).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Handheld
    {
        public static int StandInVibrations;

        static Handheld() { StandIn.Player.Resetting += () => StandInVibrations = 0; }

        public static void Vibrate() => StandInVibrations++;
    }

    public class AndroidJavaObject
    {
        public static readonly List<string> StandInCalls = new List<string>();
        static AndroidJavaObject() { StandIn.Player.Resetting += StandInCalls.Clear; }

        public readonly string StandInClassName;

        public AndroidJavaObject(string className, params object[] args) { StandInClassName = className; Record("new", args); }
        AndroidJavaObject(string className) { StandInClassName = className; }

        T Answer<T>(string name, object[] args)
        {
            Record(name, args);
            // Only the call is recorded; a result that is not an AndroidJavaObject is default (0,
            // false, null) and an object result is a new placeholder, where Unity returns whatever
            // the Java call gives.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(StandInClassName + "." + name) : default;
        }

        void Record(string name, object[] args) => StandInCalls.Add(StandInClassName + "." + name + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.StandInClassName : a)) + ")");

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public void Call(string methodName, params object[] args) => Record(methodName, args);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, new object[0]);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, new object[0]) { }
    }
}
