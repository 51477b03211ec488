// Stands in for the framework's FastVector (ext.util.FastVector): a list of objects.
namespace ext.util {
public class FastVector : java.util.Vector {
}
}
