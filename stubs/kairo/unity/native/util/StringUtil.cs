// Stands in for the framework's conversion of an Android call's result
// (kairo.unity.native.util.StringUtil): the result as a string array (null for no result).
namespace kairo.unity.native.util {
public static class StringUtil {
    public static string[] GetStrArray(object result) {
        return (string[])result;
    }
}
}
