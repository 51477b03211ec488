/*
 * Recovers from a failed record write by freeing loaded resource sets one at a time, retrying the
 * flush after each one, and then reloading every set it freed.
 */
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using java.io;

namespace main {
public class RecordStoreResume : RecordStoreListener {
	public RecordStoreResume() {
	}

	public bool OnWriteRecordError(DataOutputStream dos, System.Exception err) {
		AppData apdat = AppData.GetInstance();
		object[][] resources = { 
			new object[]{new int[]{1}, apdat.resCom_},
			new object[]{new int[]{4}, apdat.resGame_},
			new object[]{new int[]{6}, apdat.resWindow_}, 
			new object[]{new int[]{7}, apdat.resEffect_}
		};
		// count tracks how many entries were tried. The for loop advances it only on continue, so
		// a flush that succeeds after freeing the second set leaves count at 2, and two sets are
		// reloaded.
		int count = 1;
		try {
			for (int i = 0; i < resources.Length; i++, count++) {
				if (Config.PRINT) Log.Info("書き込み失敗:step-" + i, null);
				ResourceManager resSet = (ResourceManager)resources[i][1];
				int[] res = (int[])resources[i][0];
				if (resSet != null) {
					resSet.Dispose();
					AppData.Gc();
				}
				try {
					dos.Flush();
				} catch (System.Exception) {
					// It gives up only when the flush still fails after the last set is freed, and
					// the finally block reloads the sets even then.
					if (i == resources.Length - 1) {
						return false; //単純に容量が足りない
					} else {
						continue;
					}
				}
				break;
			}
		} finally {
			//リロードを忘れないように。
			if (count > resources.Length) count = resources.Length;
			for (int n = 0; n < count; n++) {
				ResourceManager resSet = (ResourceManager)resources[n][1];
				int[] res = (int[])resources[n][0];
				if (resSet == null) {
					continue;
				}
				for (int m = 0; m < res.Length; m++) {
					try {
						// Each set is reloaded from record 1 at its listed indices, and load
						// errors are swallowed.
						resSet.Load(RecordStore.ReadRecord(1, res[m]), 3);
					} catch (System.Exception) {
					}
				}
			}
		}
		// Reached only after a flush succeeds.
		return true; //使用イベントを終了
	}
}
}
