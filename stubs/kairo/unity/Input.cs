// Stands in for the framework's input key names (kairo.unity.Input).
namespace kairo.unity {
public static class Input {
    /// <summary>A debug key bit, outside the bits the program's own keys use.</summary>
    public const int Key_M_0 = 1 << 30;
}
}
