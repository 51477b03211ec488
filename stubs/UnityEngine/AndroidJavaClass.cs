// Stands in for Unity's AndroidJavaClass (the Android plugins): no Java runs; each static call is
// recorded in Calls as "class.method(arg, …)", printed as "android …", and answers with the type's
// default value.
using System.Collections.Generic;

namespace UnityEngine {
public class AndroidJavaClass {
    public static readonly List<string> Calls = new List<string>();
    readonly string className_;

    public AndroidJavaClass(string className) {
        className_ = className;
    }

    public void CallStatic(string method, params object[] args) {
        string call = className_ + "." + method + "(" + string.Join(", ", args) + ")";
        lock (Calls) {
            Calls.Add(call);
        }
        System.Console.WriteLine("android " + call);
    }

    public T CallStatic<T>(string method, params object[] args) {
        CallStatic(method, args);
        return default(T);
    }
}
}
