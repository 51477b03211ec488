// Stands in for the framework's key names (kairo.unity.ui.AppCanvas): the key bits the program
// reads as left, right and fire.
namespace kairo.unity.ui {
public static class AppCanvas {
    public const int KEY_LEFT = 65536;
    public const int KEY_RIGHT = 262144;
    public const int KEY_FIRE = 1048576;
}
}
