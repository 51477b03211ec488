// Stands in for the framework's record store listener (kairo.unity.io.RecordStoreListener): told
// when writing a record fails, so that it can free memory and retry the flush.
using java.io;

namespace kairo.unity.io {
public interface RecordStoreListener {
    bool OnWriteRecordError(DataOutputStream dos, System.Exception err);
}
}
