// Stands in for the framework's file storage (kairo.unity.io.Storage): Read(N, …, name) reads the
// file res/N/name beside the built program, or null when it isn't there.
using System;
using System.IO;

namespace kairo.unity.io {
public static class Storage {
    /// <summary>The flag (false at the only call) is not used.</summary>
    public static byte[] Read(int store, bool flag, string name) {
        string path = Path.Combine(AppContext.BaseDirectory, "res", store.ToString(), name);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }
}
}
