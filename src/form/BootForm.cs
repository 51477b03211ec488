/*
 * Runs the boot screen. Init prepares the system save data, the network service and the boot
 * resource pack, then starts a JThread whose Run moves a state machine from boot, through optional
 * registration and resource loading, to finish or error. Update runs on the frame loop and acts on
 * whatever state the worker thread last set: it shows error dialogs, opens the version-up URL or
 * switches to the title form. Draw and LoadBox render the background, falling snow and a progress
 * gauge fed by loadCnt_ and loadMax_, which the loader increments. state_ is shared between the
 * two threads without locking and is written only by ChangeState.
 */
namespace form {
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.ad;
using system;
using main;
using ext.util;
using java.lang;
using java.util;
using analytics;
using java.io;
using kairo.common.cfg;
using kairo.unity;
using ext;
using kairo;


using System.Threading;

public class BootForm : MyFormBase , JRunnable {
    /// <summary>
    /// Slots in resLoad_.seb. The drawing code passes the same numbers as literals: 0 for the
    /// background, 1 for the gauge and 3 for the snow flakes.
    /// </summary>
    private const int RESLOAD_BG = 0;
    private const int RESLOAD_LOADING_BAR = 1;
    private const int RESLOAD_HISYO = 2;
    private const int RESLOAD_SNOW = 3;
    int frame_;
    int loop_;
    /// <summary>
    /// Set by Run just before finishing: 5 by default, or 0 when the registration reply reports a
    /// number above 113. While it is nonzero, Draw adds no animated dots.
    /// </summary>
    int bowWait_;
    int loadMax_;
    /// <summary>
    /// Progress numerator. Load, the pooled data task and LoadResource all increment it, and
    /// ThreadLoadResource.Load updates it by ref. It is public so other loaders can advance the
    /// same gauge.
    /// </summary>
    public int loadCnt_;
    /// <summary>
    /// Current frame of the background sprite. Run's final loop advances it until it wraps, then
    /// leaves it on the last frame.
    /// </summary>
    int slideWait_;
    /// <summary>
    /// Raw reply from CgiRegist. Stays null when registration is skipped, which keeps bowWait_ at
    /// 5.
    /// </summary>
    byte[] regist_;
    string error_;
    JThread th_;
    System.Exception e_;
    ResourceManager resLoad_;
    /// <summary>
    /// Frames per loading dot. frame_ wraps at WAIT*4 = 16, so the label shows 0 to 3 dots: frame_
    /// 0-4 gives none, 5-8 one, 9-12 two and 13-15 three.
    /// </summary>
    static int WAIT = 4;
    int state_;
    static int STATE_BOOT = 0;
    static int STATE_LOAD = 1;
    static int STATE_REGIST = 2;
    static int STATE_ERROR = 3;
    static int STATE_FINISH = 4;
    static int STATE_VERSIONUP = 5;
    static int STATE_RE_LOAD = 6;
    static int STATE_SET_LOAD_MODE = 7;
    static object[] classes_;
    InterstitialAd interstitial_;
    int adType_;
    bool firstBoot_;
    public int errLine_;
    int[] drawGaugeColor_;
    int[][] seatPos_;
    public BootForm() : base(0) {
    }
    public override string ToString() {
        return "BootForm:" + this.state_;
    }
    /// <summary>
    /// Must run on the main thread before any Update or Draw. It leaves the worker thread running
    /// in STATE_BOOT.
    /// </summary>
    public override bool Init() {
        base.Init();
        // Automatic text layout is turned on only for non-Japanese builds.
        if (!form.MyFormBase.Jp()) {
            Graphics.SetAutoTextLayout(true);
        }
        // LoadSystem returning false is treated as a first launch. InitApp then creates the record
        // stores and default save data before anything below reads sysSave_.
        if (!form.MyFormBase.apdat_.LoadSystem()) {
            InitApp();
        }
        // The flag handed to the service below is false for Japanese debug builds and for English
        // builds, and true otherwise.
        bool isPhone = true;
        if (form.MyFormBase.Jp()) {
            if (kairo.common.cfg.Config.DEBUG) {
                isPhone = false;
            }
        } else if (form.MyFormBase.En()) {
            isPhone = false;
        }
        byte[] stores = form.MyFormBase.apdat_.sysSave_.bins[0];
        BririlinService bririlinService = BririlinService.GetInstance();
        bririlinService.Init(113, "test-server.example", "game-server.example", stores, 0, isPhone);
        // Release builds talk to the game host and debug builds to the test host, matching the two
        // hosts given to the service above.
        if (!kairo.common.cfg.Config.DEBUG) {
            ext.util.Lib.SetHost("game-server.example");
        } else {
            ext.util.Lib.SetHost("test-server.example");
        }
        form.MyFormBase.apdat_ = main.AppData.GetInstance();
        this.canvas_ = Canvas.GetInstance();
        this.formMan_ = FormManager.GetInstance();
        this.canvas_.DecideKeyState();
        this.canvas_.SetKeyRepeatInterval(10);
        this.canvas_.SetKeyDoubleInterval(4);
        this.resLoad_ = new ResourceManager();
        // Loads the boot pack from storage 3. It has to be in place before the first Draw, because
        // LoadBox reads seb 0, 1 and 3 from it.
        this.resLoad_.Load(kairo.unity.io.Storage.Read(3, false, "load.dat"), 3);
        this.loop_ = 0;
        this.bowWait_ = 0;
        this.slideWait_ = 0;
        // The state is set before the thread starts so that Run's first check sees STATE_BOOT.
        ChangeState(BootForm.STATE_BOOT);
        this.error_ = null;
        this.regist_ = null;
        this.th_ = new JThread(this);
        this.th_.Start();
        Graphics.SetOutlineWidth(0.5f);
        return true;
    }
    System.Collections.Generic.List<Snow> snows_;
    int snowCount_;
    int snowNext_;
    /// <summary>
    /// Called once per drawn frame. It spawns a flake whenever the counter passes a random 1-2
    /// frame gap, moves every flake down, drops the ones below the screen, then orders the list by
    /// size.
    /// </summary>
    void SnowUpdate() {
        this.snowCount_++;
        if (this.snowNext_ < this.snowCount_) {
            this.snowNext_ = ext.util.Lib.GetRand(1, 2);
            this.snowCount_ = 0;
            int space = 20;
            // Spawn columns are 20 px apart and their count comes from the game height. A height
            // of 960 gives 48 columns, and each x gets a jitter of -10 to 10.
            int max = form.MyFormBase.view_.GetGameHeight() / space;
            Snow snow = new Snow();
            snow.size_ = ext.util.Lib.Random(this.resLoad_.seb[3].GetMaxFrame());
            snow.x_ = space * ext.util.Lib.Random(max) + ext.util.Lib.GetRand(-10, 10);
            snow.y_ = 0;
            this.snows_.Add(snow);
        }
        for (int i = this.snows_.Count - 1; 0 <= i; --i) {
            Snow snow = this.snows_[i];
            // Bigger flakes fall faster: size 0 moves 5 px per frame and size 2 moves 15.
            snow.y_ += (snow.size_ + 1) * 5;
            // The loop walks backwards so that RemoveAt does not skip the element shifted into
            // index i.
            if (form.MyFormBase.view_.GetGameHeight() < snow.y_) {
                this.snows_.RemoveAt(i);
            }
        }
        // Exchange sort into ascending size. LoadBox draws in list order, so larger flakes end up
        // painted over smaller ones.
        for (int i = 0; i < this.snows_.Count - 1; ++i) {
            for (int j = this.snows_.Count - 1; j > i; --j) {
                Snow tmp = this.snows_[i];
                Snow tmp2 = this.snows_[j];
                if (tmp.size_ > tmp2.size_) {
                    this.snows_[i] = tmp2;
                    this.snows_[j] = tmp;
                }
            }
        }
    }
    /// <summary>
    /// Polled every frame. Apart from the error path, it returns true and mostly reacts to states
    /// that Run has set.
    /// </summary>
    public override bool Update() {
        base.Update();
        // A pulse on key 2 toggles the debug overlay at any point during boot.
        if (this.canvas_.CheckKeyPulse(2)) {
            kairo.common.cfg.Config.SHOW_DEBUG = !kairo.common.cfg.Config.SHOW_DEBUG;
        }
        this.frame_ = (this.frame_ + 1) % (BootForm.WAIT * 4);
        bool ret = true;
        if (this.state_ == BootForm.STATE_ERROR) {
            // A dialog was already pushed on an earlier frame. Once it is gone, the save data is
            // sent with the exception if keypad bit 2048 is held, and then every form is removed.
            if (this.dialog_ != null) {
                if ((this.canvas_.GetKeypadState() & 2048) != 0) {
                    form.MyFormBase.apdat_.SendSaveData("ERR[" + this.e_ + "]", true, this.e_);
                }
                return this.formMan_.RemoveAllForms();
            }
            string msg = form.MyFormBase.LT("<0>\nｴﾗｰｺｰﾄﾞ(<1>)", this.error_ + "\t" + this.errLine_);
            // When the common resources are loaded, a SubForm dialog is used. Http error code -1
            // selects the variant without the menu.
            if (form.MyFormBase.apdat_.resCom_ != null) {
                if (kairo.unity.io.Http.GetErrorCode() == -1) {
                    this.dialog_ = form.SubForm.MakeNoMymenu(this.error_);
                } else {
                    this.dialog_ = form.SubForm.MakeDialog(this.error_);
                }
                return this.formMan_.Push(this.dialog_);
            }
            msg = StringUtil.Replace(msg, "<br>", "\n");
            // Without those resources, native blocking dialogs are used. With error code -1, a
            // type 3 dialog opens the site URL when Show returns 4.
            if (kairo.unity.io.Http.GetErrorCode() == -1) {
                Dialog d = new Dialog(3, form.MyFormBase.LT("ｴﾗｰ"));
                d.SetText(msg);
                if (d.Show() == 4) {
                    Canvas.OpenBrowser(kairo.common.cfg.Config.URL_SITE);
                }
            } else {
                // Sets the dialog when system int 6 is not -1. The diagnostic form opens only if
                // bit 2048 is held after the dialog closes.
                if (form.MyFormBase.apdat_.sysSave_.ints[6] != -1) {
                    Dialog d = new Dialog(0, form.MyFormBase.LT("ｴﾗｰ"));
                    d.SetText(msg);
                    d.Show();
                    if ((this.canvas_.GetKeypadState() & 2048) != 0) {
                        main.AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + this.errLine_ + "" + '\n');
                        main.AppData.GetInstance().AddErrorLog("e:" + this.e_ + "" + '\n');
                        return form.SpForm.Show(this.e_, false);
                    }
                } else {
                    Dialog d = new Dialog(3, form.MyFormBase.LT("ｴﾗｰ"));
                    d.SetText(form.MyFormBase.LT("", msg));
                    // A result of 4 collects the error line, country, exception and HTTP error
                    // details into the error log before opening the diagnostic form with true.
                    int n = d.Show();
                    if (n == 4) {
                        main.AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + this.errLine_ + "" + '\n');
                        // A failure to read the locale is ignored so that the remaining log lines
                        // are still written.
                        try {
                            main.AppData.GetInstance().AddErrorLog("国ｺｰﾄﾞ:" + java.util.JLocale.GetDefault().GetCountry() + "" + '\n');
                        } catch (System.Exception) {
                        }
                        main.AppData.GetInstance().AddErrorLog("e:" + this.e_ + "" + '\n');
                        main.AppData.GetInstance().AddErrorLog("http_utl:" + kairo.unity.io.Http.GetErrorUrl() + "" + '\n');
                        main.AppData.GetInstance().AddErrorLog("http_err:" + kairo.unity.io.Http.GetErrorText() + "" + '\n');
                        return form.SpForm.Show(this.e_, true);
                    }
                }
            }
            return this.formMan_.RemoveAllForms();
        } else if (this.state_ == BootForm.STATE_VERSIONUP) {
            Canvas.VersionUp(kairo.common.cfg.Config.URL_VERSIONUP);
            return this.formMan_.RemoveAllForms();
        } else if (this.state_ == BootForm.STATE_FINISH) {
            // The worker reaches STATE_FINISH only after the background animation has finished, so
            // the title form replaces this form from that point.
            this.formMan_.ChangeCurrentForm(form.MyFormBase.apdat_.frmTitle_, false);
        } else if (this.state_ == BootForm.STATE_RE_LOAD) {
            // Debug builds show the error and restart the worker directly in STATE_LOAD, which
            // skips the boot counter and registration. Release builds fall through to the error
            // screen.
            if (kairo.common.cfg.Config.DEBUG) {
                ext.util.Lib.ShowDialog(this.error_);
                ChangeState(BootForm.STATE_LOAD);
                this.error_ = null;
                this.regist_ = null;
                this.th_ = new JThread(this);
                this.th_.Start();
            } else {
                ChangeState(BootForm.STATE_ERROR);
            }
        }
        return ret;
    }
    public override void Draw(kairo.unity.ui.Graphics g) {
        base.Draw(g);
        // Nothing beyond the base form is drawn until Run leaves STATE_BOOT, at least 500 ms after
        // the thread starts.
        if (this.state_ == BootForm.STATE_BOOT) {
        } else if (this.state_ == BootForm.STATE_LOAD) {
            string str = form.MyFormBase.LT("ｱﾌﾟﾘ起動中");
            for (int i = BootForm.WAIT; i < this.frame_ && this.bowWait_ == 0; i += BootForm.WAIT) {
                str += ".";
            }
            LoadBox(g, str, loadCnt_, loadMax_);
        } else if (this.state_ == BootForm.STATE_REGIST) {
            if (kairo.common.cfg.Config.REGIST_ENABLE) {
                string str = form.MyFormBase.LT("  認証中");
                for (int i = BootForm.WAIT; i < this.frame_ && this.bowWait_ == 0; i += BootForm.WAIT) {
                    str += ".";
                }
                LoadBox(g, str, 0, 0);
            }
        } else {
            // Error, finish and other states keep the animated background but show an empty label
            // and a zero gauge.
            LoadBox(g, string.Empty, 0, 0);
        }
    }
    public override bool Resume() {
        base.Resume();
        return true;
    }
    /// <summary>
    /// Releases the boot pack. resLoad_ is then null, so this form must not be drawn again
    /// afterwards.
    /// </summary>
    public override bool Finish() {
        base.Finish();
        if (this.resLoad_ != null) {
            this.resLoad_.Dispose();
        }
        this.resLoad_ = null;
        return true;
    }
    /// <summary>
    /// Draws one boot frame and advances the snow. The gauge and label are drawn only while this
    /// form is on top, so a pushed dialog sits over the bare background.
    /// </summary>
    public void LoadBox(kairo.unity.ui.Graphics g, string str, int cnt, int num) {
        this.loop_ = (this.loop_ + 1) % int.MaxValue;
        if (this.snows_ == null) {
            this.snows_ = new System.Collections.Generic.List<Snow>();
            // The first call runs 80 updates so the screen already holds falling snow instead of
            // starting empty.
            for(int i = 0;i < 80;i++) {
                this.SnowUpdate();
            }
        }
        this.SnowUpdate();
        // Centers the background vertically using element 3 of its bounding rect as the height.
        int addY = (form.MyFormBase.view_.GetGameHeight() - resLoad_.seb[0].GetBoundingRect()[3]) / 2;
        resLoad_.DrawSeb(g, 0, addY, 0, slideWait_);
        for(int i = 0;i < this.snows_.Count;i++) {
            Snow snow = this.snows_[i];
            resLoad_.DrawSeb(g, snow.x_, snow.y_, 3, snow.size_);
        }
        if (!form.MyFormBase.apdat_.IsTopForm(this)) {
            return;
        }
        int centerx = form.MyFormBase.view_.GetGameWidth() / 2;
        int centery = form.MyFormBase.view_.GetGameHeight() / 2;
        DrawGauge(g, centerx, centery, ext.util.Lib.GetRatio(cnt, num));
        int w = 0;
        // The label is centered by its width up to the first dot. Adding dots then extends it to
        // the right without shifting the text.
        int idx = str.IndexOf(".");
        if (idx != -1) {
            w = g.GetFont().StringWidth(java.lang.StringEx.SubstringJ(str, 0, idx));
        } else {
            w = g.GetFont().StringWidth(str);
        }
        g.SetColor(72, 89, 171);
        g.DrawString(str, (form.MyFormBase.view_.GetGameWidth() - w) / 2 + 5, centery - 10, 64);
    }
    void DrawGauge(kairo.unity.ui.Graphics g, int x, int y, int ratio) {
        ext.util.Lib.DrawMater(g, this.resLoad_, 1, x, y, ratio, ext.util.ThreadLoadResource.LOAD_ATLAS_COLOR);
    }
    /// <summary>
    /// Applies the soft labels for the new state and resets frame_ so the dot animation restarts.
    /// softLabels_ holds only zero-filled pairs, so every state uses AppData label 0 for both keys.
    /// </summary>
    private void ChangeState(int state) {
        int[] labels = BootForm.softLabels_[state];
        base.SetSoftLabel(main.AppData.softLabels_[labels[0]], main.AppData.softLabels_[labels[1]], null, null);
        this.state_ = state;
        this.frame_ = 0;
    }
    /// <summary>
    /// Creates record store 0 with one 5120-byte record and four records of 120*1024 = 122880
    /// bytes. The store is closed in finally even if AddRecord throws. After that, the default
    /// system data is written.
    /// </summary>
    private void InitApp() {
        this.firstBoot_ = true;
        RecordStore.CreateRecordStore();
        RecordStore rs = null;
        try {
            rs = RecordStore.OpenRecordStore(0);
            rs.AddRecord(5120);
            int MB = 120;
            rs.AddRecord(MB * 1024);
            rs.AddRecord(MB * 1024);
            rs.AddRecord(MB * 1024);
            rs.AddRecord(MB * 1024);
        } finally {
            if(rs != null) {
                rs.CloseRecordStore();
            }
            rs = null;
        }
        form.MyFormBase.apdat_.InitSystemSaveData();
        form.MyFormBase.apdat_.SaveSystem();
    }
    /// <summary>
    /// Worker body. Each stage runs only if the previous stage left the matching state, and any
    /// exception sets e_ and error_, switches to STATE_ERROR and ends the thread.
    /// </summary>
    public void Run() {
        JThread.Sleep(500);
        this.loadMax_ = 0;
        this.loadCnt_ = 0;
        try {
            if (this.state_ == BootForm.STATE_BOOT) {
                try {
                    // System int 0 is raised to at least 113 and never lowered.
                    if (form.MyFormBase.apdat_.sysSave_.ints[0] < 113) {
                        form.MyFormBase.apdat_.sysSave_.ints[0] = 113;
                        form.MyFormBase.apdat_.SaveSystem();
                    }
                    // Boot countdown. It drops by one per launch, and once it reaches 0 or below
                    // registration runs and resets it to 30. Successful registration therefore
                    // repeats about every 30 launches.
                    form.MyFormBase.apdat_.sysSave_.ints[5]--;
                    form.MyFormBase.apdat_.SaveSystem();
                    if (form.MyFormBase.apdat_.sysSave_.ints[5] <= 0 && kairo.common.cfg.Config.REGIST_ENABLE) {
                        ChangeState(BootForm.STATE_REGIST);
                    } else {
                        ChangeState(BootForm.STATE_LOAD);
                    }
                } catch (System.Exception e) {
                    if (kairo.common.cfg.Config.PRINT) {
                        Log.Info(e);
                    }
                    this.e_ = e;
                    this.error_ = form.MyFormBase.LT("読み込みに失敗しました。");
                    ChangeState(BootForm.STATE_ERROR);
                    return;
                }
            }
            if (this.state_ == BootForm.STATE_REGIST) {
                try {
                    this.regist_ = form.MyFormBase.apdat_.CgiRegist("-1", "0");
                    form.MyFormBase.apdat_.sysSave_.ints[5] = 30;
                    form.MyFormBase.apdat_.SaveSystem();
                    ChangeState(BootForm.STATE_LOAD);
                } catch (System.Exception e) {
                    if (kairo.common.cfg.Config.PRINT) {
                        Log.Info(e);
                    }
                    this.e_ = e;
                    this.error_ = form.MyFormBase.apdat_.GetHttpErrorText();
                    ChangeState(BootForm.STATE_ERROR);
                    return;
                }
            }
            // This stage only forwards to STATE_LOAD, using the same error handling as the other
            // stages.
            if (this.state_ == BootForm.STATE_SET_LOAD_MODE) {
                try {
                    int next = BootForm.STATE_LOAD;
                    ChangeState(next);
                } catch (System.Exception e) {
                    if (kairo.common.cfg.Config.PRINT) {
                        Log.Info(e);
                    }
                    this.e_ = e;
                    this.error_ = form.MyFormBase.LT("読み込みに失敗しました。");
                    ChangeState(BootForm.STATE_ERROR);
                    return;
                }
            }
            if (this.state_ == BootForm.STATE_LOAD) {
                try {
                    this.Load();
                } catch (System.Exception e) {
                    if (kairo.common.cfg.Config.PRINT) {
                        Log.Info(e);
                    }
                    this.e_ = e;
                    ext.util.Lib.Log(string.Empty + this.e_);
                    this.error_ = form.MyFormBase.LT("読み込みに失敗しました。");
                    ChangeState(BootForm.STATE_ERROR);
                    return;
                }
            }
            try {
                system.BririlinService miniLib = system.BririlinService.GetInstance();
                // Release builds refuse to run on a device the service reports as rooted. They
                // clear system int 17, save, and show the error.
                if (miniLib.CheckRoot() && !kairo.common.cfg.Config.DEBUG) {
                    form.MyFormBase.apdat_.sysSave_.ints[17] = 0;
                    form.MyFormBase.apdat_.SaveSystem();
                    this.error_ = form.MyFormBase.LT("起動できません \n Root端末の場合は解除して下さい");
                    this.e_ = new System.Exception("root check");
                    ChangeState(BootForm.STATE_ERROR);
                    return;
                }
                miniLib.Start();
                // With no forms left, the thread ends here without reaching STATE_FINISH.
                if (this.formMan_.GetFormsNum() == 0) {
                    return;
                }
                // 何故かフォームが1つもないときがある...。
                // 調査したいので（課金とは関係ないはずの)このタイミングでpageviewを送る
                AnalyticsTracker.DispatchPageView();
            } catch (System.Exception e) {
                if (kairo.common.cfg.Config.PRINT) {
                    Log.Info(e);
                }
                this.e_ = e;
                this.error_ = kairo.unity.io.Http.GetErrorText();
                ChangeState(BootForm.STATE_ERROR);
                return;
            }
            try {
                // The dots stay hidden (5) unless the registration reply's second line parses to a
                // number greater than 113. A short reply or a parse error also clears the flag.
                this.bowWait_ = 5;
                if (this.regist_ != null) {
                    string[] data = StringUtil.Split(JString.New(this.regist_), "\n");
                    if (JInteger.ParseInt(data[1]) > 113) {
                        this.bowWait_ = 0;
                    }
                }
            } catch (System.Exception) {
                this.bowWait_ = 0;
            }
            // Plays the background animation to its end at 100 ms per frame. With 10 frames it
            // steps 1 through 9, sleeping nine times, and then pins slideWait_ to 9.
            while (true) {
                int maxFrame = this.resLoad_.seb[0].GetMaxFrame();
                this.slideWait_ = (this.slideWait_ + 1) % maxFrame;
                if (this.slideWait_ == 0) {
                    this.slideWait_ = maxFrame - 1;
                    break;
                }
                JThread.Sleep(100);
            }
            ChangeState(BootForm.STATE_FINISH);
        } finally {
            // Clearing th_ in finally marks the worker as gone on every exit path, including the
            // early returns.
            this.th_ = null;
        }
    }
    private static int[][] softLabels_ = {new int[2], new int[2], new int[2], new int[2], new int[2], new int[2], new int[2], new int[2]};
    /// <summary>
    /// Runs on the worker thread. It loads every resource pack, the patch data, the season data and
    /// the saved game data, and returns only after the pooled task has finished.
    /// </summary>
    public void Load() {
        this.loadMax_ = 32;
        this.loadCnt_ = 0;
        long totalTime = JSystem.CurrentTimeMillis();
        JRuntime runtime = JRuntime.GetRuntime();
        JThread.Sleep(100);
        // Collects garbage before sampling free memory so that the debug log reports how much
        // memory loading used.
        JSystem.Gc();
        JThread.Sleep(100);
        long freeMem = runtime.FreeMemory();
        // スレッド作りすぎるとスマフォだと全インストールに時間がかかるので1スレッドで行う
        long img = JSystem.CurrentTimeMillis();
        // Each pair is a resource id and a parameter. Only id 9 uses a value other than -1 (1024).
        ext.util.ThreadLoadResource.Init(new int[][]{
            new int[]{1, -1},
            new int[]{4, -1},
            new int[]{6, -1},
            new int[]{7, -1},
            new int[]{9, 1024},
            new int[]{11, -1},
            new int[]{14, -1},
            new int[]{15, -1},
            new int[]{16, -1},
            new int[]{17, -1},
            new int[]{18, -1},
            new int[]{20, -1},
            new int[]{21, -1},
            new int[]{25, -1},
            new int[]{26, -1},
            new int[]{27, -1},
            new int[]{28, -1},
            new int[]{29, -1},
            new int[]{30, -1},
            new int[]{31, -1},
            new int[]{2, -1}
        }, null, null);
        // Loaded packs are read and stored through AppData, so screens after boot find them there.
        ThreadLoadResource.RegistGetFunc(new ThreadLoadResource.GetResourceManager(form.MyFormBase.apdat_.GetResourceManager));
        ThreadLoadResource.RegistSetFunc(new ThreadLoadResource.SetResourceManager(form.MyFormBase.apdat_.SetResourceManager));
        // Sounds listed in AppData.BGM get type 0 and loop forever, except entries whose BGM value
        // is 4. All other sounds get type 1. Empty slots are skipped.
        ext.util.ThreadLoadResource.RegistLoadSound(2, delegate(ResourceManager res) {
            res.Load(main.AppData.RSFILENAMESS[1][2], 3);
            for(int i = 0; i < res.sound.Length; ++i) {
                int ret = main.AppData.Search(AppData.BGM, i);
                if(res.sound[i] == null) continue;
                if(ret == -1) {
                    res.sound[i].SetSoundType(1);
                } else {
                    res.sound[i].SetSoundType(0);
                    if(main.AppData.BGM[ret] != 4) {
                        res.sound[i].SetLoop(-1);
                    }
                }
            }
        });
        // Load returns the updated patch bytes, and they are written back to system bin 13 and
        // saved right away.
        byte[] patchBin = ThreadLoadResource.Load(form.MyFormBase.apdat_.sysSave_.bins[13], ref this.loadCnt_, ref this.loadMax_);
        form.MyFormBase.apdat_.sysSave_.bins[13] = patchBin;
        form.MyFormBase.apdat_.SaveSystem();
        Log.Info("img end : " + (JSystem.CurrentTimeMillis() - img));
        form.MyFormBase.apdat_.LoadSeason(3);
        this.loadCnt_++;
        // Reads record 0 of store 1 and inflates it into the game data on a pool thread. The spin
        // loop below blocks until the pool is idle, so Load finishes only after this task.
        ext.util.ThreadPool.QueueThread((object state) => {
            RecordStore rs = RecordStore.OpenRecordStore(1);
            byte[] data = rs.ReadRecord(0);
            rs.CloseRecordStore();
            this.loadCnt_++;
            form.MyFormBase.apdat_.LoadData(new JarInflater(data));
        }, null);
        while(ext.util.ThreadPool.IsWork()) {}
        if (kairo.common.cfg.Config.DEBUG) {
            ext.util.Lib.Log("free=" + (freeMem - runtime.FreeMemory()) / 1024);
            ext.util.Lib.Log("load end" + (JSystem.CurrentTimeMillis() - totalTime) + "ms");
            ext.util.Lib.Log("loadMax=" + loadCnt_);
        }
    }
    /// <summary>
    /// Expects an object[] holding the Image followed by the boxed atlas id.
    /// </summary>
    void SetImageAtlas(object state) {
        object[] args = (object[])state;
        Image image = (Image)args[0];
        int atlas = (int)args[1];
        image.SetImageAtlasId(atlas);
    }
    /// <summary>
    /// Expects an int[] whose first element is the resource type. It disposes the existing pack of
    /// that type, loads a fresh one from record store 1 and counts one step of progress.
    /// </summary>
    void LoadResource(object state) {
        int[] args = (int[])state;
        int type = args[0];
        ResourceManager res = form.MyFormBase.apdat_.GetResourceManager(type);
        if(res != null) res.Dispose();
        res = new ResourceManager();
        byte[] data = RecordStore.ReadRecord(1, type);
        res.Load(data, 3);
        form.MyFormBase.apdat_.SetResourceManager(type, res);
        this.loadCnt_++;
    }
    /// <summary>
    /// Downloads the saved scores and stores them in system longs 0-3. Empty fields are filled with
    /// 0 first: the reply line ",1500" becomes "0,1500", which sets longs 0 and 1 to 0 and longs 2
    /// and 3 to 1500.
    /// </summary>
    public void UpdateScoreFromNetwork() {
        string key = "0,1";
        byte[] scoreData = form.MyFormBase.apdat_.CgiGetScore(key);
        string score = StringUtil.Split(JString.New(scoreData), "\n")[1];
        if (score.StartsWith(",")) {
            score = "0" + score;
        }
        if (score.EndsWith(",")) {
            score = score + "0";
        }
        if(score.IndexOf(",,") != -1) {
            score = StringUtil.Replace(score, ",,", ",0,");
        }
        string[] strScores = StringUtil.Split(score, ",");
        for(int i = 0;i < strScores.Length;i++) {
            // A zero or empty field clears its two longs but leaves the matching label string as
            // it was. Fields after index 1 are ignored.
            if(java.lang.StringEx.Length(strScores[i]) == 0 || JLong.ParseLong(strScores[i]) == 0) {
                if(i == 0) {
                    form.MyFormBase.apdat_.sysSave_.lngs[0] = 0;
                    form.MyFormBase.apdat_.sysSave_.lngs[1] = 0;
                } else if(i == 1) {
                    form.MyFormBase.apdat_.sysSave_.lngs[2] = 0;
                    form.MyFormBase.apdat_.sysSave_.lngs[3] = 0;
                }
            } else {
                long score_long = JLong.ParseLong(strScores[i]);
                if(i == 0) {
                    form.MyFormBase.apdat_.sysSave_.lngs[0] = score_long;
                    form.MyFormBase.apdat_.sysSave_.lngs[1] = score_long;
                    form.MyFormBase.apdat_.sysSave_.strs[0] = form.MyFormBase.LT("[以前のスコア]");
                } else if(i == 1) {
                    form.MyFormBase.apdat_.sysSave_.lngs[2] = score_long;
                    form.MyFormBase.apdat_.sysSave_.lngs[3] = score_long;
                    form.MyFormBase.apdat_.sysSave_.strs[1] = form.MyFormBase.LT("[以前のスコア]");
                }
            }
        }
        form.MyFormBase.apdat_.SaveSystem();
    }
    public override int GetHashCode() {
        return base.GetHashCode();
    }
    /// <summary>
    /// One flake: a screen position plus size_, which is both the frame drawn from seb 3 and the
    /// input to its fall speed.
    /// </summary>
    class Snow {
        public int x_;
        public int y_;
        public int size_;
        public Snow() {
        }
    }
}
}
