/*
 * Groups named constants into classes under the Constants namespace: state-machine event names and
 * timing, book rotation angles, scene names and asset-bundle file suffixes, tag, camera and layer
 * names, persistence keys with default volumes, quality indices, gameplay tuning numbers,
 * analytics field names and a localization delimiter. The classes contain only values and no
 * methods. Most members are const, so C# copies their values into every call site at compile time,
 * and changing one means rebuilding the code that uses it.
 */
using UnityEngine;

namespace Constants
{   
	public class FSM
	{
		public const string HIDE = "hide";
		public const string SHOW = "show";
		public const string TO_DEFAULT = "toDefault";
		/// <summary>
		/// Matches the 0.25 used for BOOK_STANDUP_SPEED in Animations.
		/// </summary>
		public const float ANIMATION_TIME = 0.25f;
	}

	public class Animations
	{
		/// <summary>
		/// Vector3 is a struct, which C# cannot declare const, so these angles are static readonly
		/// instead. Standing up tilts the book 56 degrees about X, and laying down leaves 0.3
		/// degrees.
		/// </summary>
		public static readonly Vector3 BOOK_STANDUP_EULER = new Vector3(56f, 0, 0);
		public readonly static Vector3 BOOK_LAYDOWN_EULER = new Vector3(0.3f, 0, 0);
		public const float BOOK_STANDUP_SPEED = 0.25f;
	}

	public class SceneNames
	{
		public const string BOOT = "Boot";
		public const string MID_SCENE = "MiddleEmptyScene";
		/// <summary>
		/// These two are suffixes to append to a name rather than scene names themselves, as their
		/// leading dot and underscore show; a name "X" gives "X.assetBundle" and "X_crc.txt".
		/// </summary>
		public const string BUNDLE_EXTENSION = ".assetBundle";
		public const string BUNDLE_CRC = "_crc.txt";
		public const string OBB_DOWNLOADER_SCENE = "ObbDownloaderScene";
		
		public const string MAIN_MENU = "FlippyBook";
	}

	public class Tags
	{
		public const string WALL = "Wall";
	}

	public class PersistenceConstants
	{
		public const string MINIGAMESPLAYEDLASTDAY = "minigamesplayedlastday";
		public const string MINIGAMELASTPLAYDATE = "minigamelastplaydate";
		
		public const string SCORE = "score";
		public const string MEDALS = "medals";
		public const string PASSED_IN_ONE_HIT = "passedInOneHit";
		public const string MUSIC_VOLUME = "musicVolume";
		public const string SOUND_VOLUME = "soundVolume";
		public const string FLASH_ENABLED = "flashEnabled";
		public const string SKIN_DEFAULT = "skinDefault";
		public const string COMICS_LOCKED = "comicsLocked";
		public const string BEST_SCORE_ON_LEVEL = "bestScoreOnLevel";
		public const string CHANGE_SCREEN_ORIENTATION = "changeScreenOrientation";
        public const string TIME = "time";
		
		public const float DEFAULT_MUSIC_VOLUME = 1f;
		public const float DEFAULT_SOUND_VOLUME = 1f;
		
	}

	public class Cameras
	{
		public const string UI_CAMERA = "UICamera";
		public const string BOOK_CAMERA = "BookCamera";
	}

	public class Quality
	{
		public const int MENU_LOW = 0;
		public const int MENU_HIGH = 1;
		public const int GAME = 2;
	}

	public class GameConstants
	{
		public const int LEVELS_PER_PAGE = 6;

		/// <summary>
		/// Negative, so it cannot equal a tier number counted from zero upward.
		/// </summary>
		public const int MINI_GAME_TIER = -1;

		public const float VICTORY_DELAY = 0.1f;

		public const float EPS = 1.0e-06f;

		public const float FLIP_SPEED = 3.0f;
		public const float LAY_SPEED = 0.22f;

		/// <summary>
		/// Width 1024 by height 512 is a 2:1 aspect ratio.
		/// </summary>
		public const int RENDER_TEXTURE_WIDTH = 1024;
		public const int RENDER_TEXTURE_HEIGHT = 512;
		public const int RENDER_TEXTURE_DEPTH = 24;

		public const float RAY_CAST_OFFSET = 100f;
		public const int STARS = 3;
}

	public class Layers
	{
		public const string VISUAL_GROUND = "visual_ground";
		public const string WATER = "Water";
		public const string BALL_INPUT_COLLIDER = "ball_input_collider";
		public const string DEFAULT = "Default";
		public const string MENU_BOOK_UI = "MenuBookUI";
		public const string MENU_BOOK_RENDER_TEXTURE = "MenuBookRenderTexture";
		public const string UI = "UI";
		public const string IGNORE_COLLISION_WITH_BALL = "IgnoreCollisionWithBall";
		public const string BALL = "ball";
		public const string FEATHER = "feather";
	}

	public class Analytics
	{
		public const string UID = "uid";
		public const string TIME = "time";
		public const string PPID = "ppid";
		public const string EVENT_TYPE = "event_type";
		public const string PARAMS = "params";
		public const string SIG = "sig";
		
		public const string SESSION_NUMBER = "session_number";
		public const string BALANCE = "balance";
		public const string DEVICE_ID = "device_id";
		public const string DEVICE_IDS = "device_ids";
		public const string DEVICE_TYPE = "device_type";
		public const string IDFA = "idfa";
		public const string OPEN_UDID = "openudid";
		public const string MAC = "mac";
		public const string IP = "ip";
		public const string ONE = "1";
		public const string TWO = "2";
		public const string THREE = "3";
		
		public const string LEVEL = "level";
		public const string LEVEL_ID = "level_id";
		public const string EXP = "exp";
		public const string MONEY = "money";
		public const string REAL = "real";
		public const string PAYMENT_TYPE = "payment_type";

		public const string REASON = "reason";
		public const string UNKNOWN_REASON = "unknown reason";

		/// <summary>
		/// A char rather than a string, so it can be passed straight to the char overloads of
		/// string.Split and IndexOf.
		/// </summary>
		public const char DELIMITER = '|';
		public const int NOT_FOUND = -1; // string.indexOf returns this index if delimiter is not found in string
		public const string DURATION = "duration";
		public const string POINTS = "points";
		public const string FEATHERS = "feathers";

		public const string SOURCE = "source";
		public const string SECTION = "section";
		public const string TARGET = "target";
		public const string ITEM_ID = "itemId";

		public const string TARGET_PARAMS = "target_params";
	}
	
	public class Localization
	{
		public const string SLASHES_LINE_DELIMITER = "//";
	}
	
	
}
