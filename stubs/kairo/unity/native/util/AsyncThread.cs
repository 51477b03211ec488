// Stands in for the framework's asynchronous Android call (kairo.unity.native.util.AsyncThread):
// the call goes to the plugin stand-in (AndroidJavaClass, which records it) and its result, null,
// comes back at once.
using UnityEngine;

namespace kairo.unity.native.util {
public static class AsyncThread {
    public static object CallStatic(AndroidJavaClass cls, string method, object[] args) {
        cls.CallStatic(method, args);
        return null;
    }
}
}
