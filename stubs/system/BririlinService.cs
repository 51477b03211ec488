// Stands in for the maker's service client (system.BririlinService): nothing connects, so Init and
// Start do nothing, and the device is never rooted.
namespace system {
public class BririlinService {
    static readonly BririlinService instance_ = new BririlinService();

    public static BririlinService GetInstance() {
        return instance_;
    }

    /// <summary>pid: the game's id; the two hosts; stores: the service's saved data; isPhone: a phone build.</summary>
    public void Init(int pid, string testHost, string host, byte[] stores, int mode, bool isPhone) {
    }

    public bool CheckRoot() {
        return false;
    }

    public void Start() {
    }
}
}
