using UnityEngine;
using kairo.common.cfg;

namespace cfg
{
	public class MyConfig : Config{
		
		// PTW版の機能制限
#if UNITY_EDITOR
		public static bool DEBUG = true;
		public static bool PTW = false;
#else
		public static bool DEBUG = false;
		public static bool PTW = false;
#endif
	
		//external cfg
		public static bool COUNT_ENABLE = (DEBUG) ? true : false;
		public static bool PRINT = (DEBUG) ? true : false;
		public static bool USE_UNUSE_CHECK = ( DEBUG ) ? !PTW : false;
		
		public static int APPLI_TYPE = 2;
		public const bool USE_BRIRILIN_SERVICE = false;
		public const bool VARIDITY_PERIOD_ENABLE = true;
		public const bool USE_GAME_PAD = false;
		public const string KAIROKUN_TWITTER_URL = "https://twitter.com/example_studio";
		// 日本語[0] / 英語[1]
		public static int LANGUAGE = 1;
		// ローデプステスト
		public static bool LOWDEPTH_TEST = false;
		public static bool FULLSCREEN = false;
		public static int AD_SIZE = 0;// ADMob表示サイズ
		public static bool LOCALIZE_FONT_SCALE = false;// フォントのスケールを調整するか
		public const int BREND_ALPHA = 128;// 分割時のテクスチャブレンドのアルファ値[0-255]
		
		public static bool ICLOUD = false;// iCloud Keyvalue Storeを使用するか
		
		//プロセス管理
		public static int drawImageCount_   = 0;
		public static int drawStringCount_  = 0;
		public static int drawShapeCount_   = 0;
		public static int drawImageArea_    = 0;
		public static int drawSourceImageArea_   = 0;
		public static int createImageArea_  = 0;
		public static int checkCount_ = 0;
		
		//access
		public static string URL_REGIST;
		public static string URL_RANKING;
		public static string URL_REGIST_SCORE;
		public static string URL_GET_SCORE;
		public static string URL_DATA;
		public static string URL_SITE;
		public static string URL_VERSIONUP;
		public static string URL_SP;
		public static string URL_PACKAGE;
		public static string URL_PHP;

		public static bool TRACE_URL = true;//タグ出力		
		public static bool DEBUG_UID = true;
		public static string UID = "NULLGWDOCOMO";
		public static bool REGIST_ENABLE = true;
		public static bool TRIAL_VERSION = false;
		public static bool ADMOB_ENABLE = false;
		public static bool DEBUG_CMD = (DEBUG) ? true : false;
		public static bool DEBUG_SEND_SC = (DEBUG) ? false : false;
		public static bool DEBUG_CMD_DEV = (DEBUG) ? true : false;
		public static bool SHOW_DEBUG = ( DEBUG ) ? !PTW : false;
		public static bool SHOW_FPS = DEBUG;
		public static bool SHOW_MEM = ( DEBUG ) ? false : false;
		public static bool MUTE_SE = (DEBUG) ? !PTW : false;
		public static bool FPS_UNLIMITED = false;
		
		//debug
		public static bool SHOW_GUIDEPOINT = (DEBUG) ? !PTW : false;
		public static bool DEBUG_SLOW = ( DEBUG ) ? !PTW : false;//公演速度
		public static bool DEBUG_FAST = ( DEBUG ) ? true : false;//公演速度
		public static bool DEBUG_MONEYUP = ( DEBUG ) ? !PTW : false;
		public static bool EMULATOR_TOUCH = (DEBUG) ? true : false;
		public static bool USE_CHAT = ( DEBUG ) ? true : true;
		public static bool ROOT = ( DEBUG ) ? false : true;
		
		public static string OUTPUT_CSV_NAME = "Shiny Ski Resort";
		
		public static string APPLICATION_NAME = "きらめきスキー白書";
		//AdData.java
		public static string AD_UNIT_ID = string.Empty;
		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		
		public static bool USE_DL_RESOURCE = false;
		public static bool DEPTH_TEST = false;
		public static bool GONDOLACHECK = false;
		
		// サブスクリプションの状態を判別
		public static int DEBUG_GOLD_PASS_MODE = 0;// DL ゴールド利用者 0:課金データから取得/1:ON/2:OFF
		public static int DEBUG_PLATINUM_PASS_MODE = 0;// スポンサー契約者 0:課金データから取得/1:ON/2:OFF
		public static string[] DEBUG_SUBSCRIPTION_LIST = { 
			(DEBUG) ? "課金状態から取得" : string.Empty,
			(DEBUG) ? "強制的にON" : string.Empty,
			(DEBUG) ? "強制的にOFF" : string.Empty
		};
		
		public static int PID = 113;
		public static string PID_NAME = "cGlk";
		//applli
		public static string APPLI_NAME = "Ski_en";
		//query
		private static string CGI_COMMON_QUERY = (APPLI_TYPE == 0) ? "uid=NULLGWDOCOMO" : "uid=1&sid=PL91";
		//shre string
		public static string SHARE_URL = "https://appli.game.example/?gid="+PID+"&lh="+((LANGUAGE == 0) ? "ja" : "en");
		
		//global var
		// 開発用デバッグメニュー 
		public static bool showCurFrame_ = true;	// 現在のページを出すか。おそらく内部処理でのみ使うので消す
		public static bool mapHeight_ = false;	// マップの縦を半分にする
		public static bool trueCapture_ = false;	// 本物のスクリーンキャプチャを取る
		public static bool noBattle_ = false;		// 看板レース非使用フラグ（看板レースが使用不可になる）
		public static bool noTalk_ = false;			// トーク非使用フラグ（トーク演出が発生しない）
		
		
		// エクスペリエンス
		public static int PLAY_BONUS_MAX = 100;			// プレイ時間ボーナスのポイント最大値
		public static int PLAY_BONUS_WAIT = (DEBUG) ? 5 : 5;// プレイ時間ボーナス取得可能になるまでの時間[分]
		public static int ENEMY_LV_LIMIT_BREAK = 60;//レベル補正値以上リミットブレイク
		public static int SCREEN_WIDTH = 0;//横幅
		public static int SCREEN_HEIGHT = 0;//立幅
		
		//core
		public static bool NON_CONSUME_MATERIAL = false;
		public static bool UNITY_EDITOR = false;//start時にチェック
	}
}
