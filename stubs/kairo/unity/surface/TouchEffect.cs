// Stands in for the framework's touch mark (kairo.unity.surface.TouchEffect): the mark that the
// view shows where a person or a map cell was touched. Nothing is drawn; arg_ keeps what it marks.
namespace kairo.unity.surface {
public class TouchEffect {
    public const int ID_HUMAN = 0;
    public const int ID_MAPCHIP = 1;
    public object arg_;
}
}
