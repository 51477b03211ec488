/*
 * Holds one compile-time string constant that records when the build was made.
 */
namespace BuildInfos {
    public class BuildInfo {
        public const string BUILD_TIMESTAMP = "2018/01/31 19:25:18";
    }
}
