// Stands in for the framework's base of the class that keeps the saves (kairo.unity.util.SaveRecorder).
// The game's AppData derives from it and does its saving itself, through RecordStore; the game
// calls none of this class's members.
namespace kairo.unity.util {
public class SaveRecorder {
}
}
