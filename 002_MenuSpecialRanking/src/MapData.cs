/*
 * Holds one stage's battle data and the game-wide stage catalogue, filling both from resource
 * text. Load resets the per-stage collections, reads header values, gems, the field grid and
 * moving-floor paths from a stage XML, then hands the same document to LoadEnemyAI for waves,
 * lock-on target sets, enemy action tables and panel action sets, and loads each extra-wave file
 * from the folder recorded in mapPath. UpdateEnemyWave then numbers the loaded waves and can
 * splice one extra wave into the normal order. LoadStageInfoReward fills StageInfoSet and
 * StageRewardSet from JSON; LoadArea looks stages up in both, and the Write methods save them
 * back. Cannon, black-hole, lock-on and moving-floor positions arrive 1-based with rows counted
 * downward and are stored as x - 1 and y = 8 - row.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gallerex.Sdk.Util;

public class MapData : MonoBehaviour {
    /// <summary>
    /// Field width and height in cells; fieldData below is sized [9, 7], so it is indexed [row,
    /// column] to match these.
    /// </summary>
    public const int field_grid_x = 7;
    public const int field_grid_y = 9;
    /// <summary>
    /// Starting point for ids handed to generated action tables; getTableUID pre-increments, so the
    /// first generated id after Reset is 10001.
    /// </summary>
    private const int tableStartUID = 10000;
    /// <summary>
    /// Marker in warning and balloon text: text containing it is treated as a message key for
    /// MessageData instead of literal text.
    /// </summary>
    private const string InGameMessageTag = "[[ML]]";
    /// <summary>
    /// Folder names passed to GameResourceManager.LoadXML; the chosen one is kept in mapPath so
    /// extra-wave files load from the same folder.
    /// </summary>
    public const string PATH_NORMAL = "map";
    public const string PATH_SPECIAL = "map_sp";
    public const string PATH_SUBSTORY = "map_substory";
    public const string FILE_PREFIX_NORMAL = "set_stage";
    public const string FILE_PREFIX_SPECIAL = "stage_";
    public const string FILE_PREFIX_SUBSTORY = "substory_stage_";

    /// <summary>
    /// Moving-floor paths built by Load; Load clears this list itself because Reset does not.
    /// </summary>
    public List<MoveFloor> MoveFloorList = new List<MoveFloor>();

    /// <summary>
    /// Bit flags; a parsed MoveCell carries at most one of START, END or CONNECT and at most one
    /// direction bit, since each group is read with an else-if chain.
    /// </summary>
    public enum MOVE_FLAG {
        NONE = 0,
        START = (1 << 0),
        END = (1 << 1),
        CONNECT = (1 << 2),
        UP = (1 << 3),
        RIGHT = (1 << 4),
        DOWN = (1 << 5),
        LEFT = (1 << 6)
    }

    /// <summary>
    /// One cell of a moving-floor path, with its 0-based grid position and the flags parsed from
    /// its token.
    /// </summary>
    public class MoveCell {
        public MOVE_FLAG flag;
        public Position position = new Position();

        public MoveCell() {
        }

        /// <summary>
        /// New cells start with no flags; Load ORs in the type and direction bits afterwards.
        /// </summary>
        public MoveCell(int _x, int _y) {
            position.x = _x;
            position.y = _y;
            flag = MOVE_FLAG.NONE;
        }

        /// <summary>
        /// These three tests check single bits, so a cell with START and a direction still reports
        /// IsStart.
        /// </summary>
        public bool IsStart() {
            return ((flag & MOVE_FLAG.START) != 0);
        }

        public bool IsEnd() {
            return ((flag & MOVE_FLAG.END) != 0);
        }

        public bool IsConnect() {
            return ((flag & MOVE_FLAG.CONNECT) != 0);
        }
    }

    /// <summary>
    /// One ordered path of cells, start cell first, with the floor's priority and dist; both
    /// default to 1 when the XML gives no dist.
    /// </summary>
    public class MoveFloor {
        public int priority = 1;
        public int dist = 1;
        public List<MoveCell> moveList = new List<MoveCell>();
    }

    /// <summary>
    /// Header values read by Load; numeric fields come through getInt, so a missing tag becomes 0,
    /// and missing string tags become "0".
    /// </summary>
    public class FieldInfo {
        public int bgmNo = 0;
        public int gemSeed = 0;
        public int gemRandom = 0;
        public int extraWaveSetLevel = 0;
        public string extraWaveSet = string.Empty;
        public int gameTurn = 0;
        /// <summary>
        /// Indexed [row, column], 9 by 7; Load zeroes it and then fills rows 1 to 8 from shapeArray
        /// elements, so row 0 stays 0.
        /// </summary>
        public short[,] fieldData = new short[9, 7];
        public string FrontImageName = string.Empty;
        public string BackImageName = string.Empty;
        //テスト用
		public string bgFileTopA = string.Empty;
		public string bgFileTopB = string.Empty;
		public string bgFileTopC = string.Empty;
    }

    /// <summary>
    /// Only the fields Load writes are refreshed per stage; Reset touches just bgmNo here.
    /// </summary>
    public FieldInfo Info = new FieldInfo();

    /// <summary>
    /// Stage catalogue entry filled by LoadStageInfoJson from JSON_gameDataStage; stage_attribution
    /// is converted from the JSON number to ELEMENT, and tips_table_id from a string to an int.
    /// </summary>
    public class StageInfo {
        public int id;                          // 1 
        public int area_id;                     // 2
        public string chapter_title;            // 3
        public string stage_name = string.Empty; // 4
        public ELEMENT stage_attribution;  // 5
        public int battle_category;             // 6
        public int use_ap;                      // 7
        public int get_coin;                    // 8
        public int get_rank_exp;                // 9
        public int get_diver_exp;               // 10
        public int goddess_piece_type;          // 11
        public int goddess_piece_drop_rate;     // 12
        public int goddess_piece_droprate_id;       // 13
        public int goddess_piece_droprate_event;    // 14
        public int goddess_piece_droprate_tutorial; // 15
        public int reward_id;                       // 16
        public int reward_id_event;                 // 17
        public int reward_id_tutorial;              // 18
        public int first_clear_reward_box_icon;         // 19
        public int first_clear_reward_item_category;    // 20
        public int first_clear_reward_item_icon;        // 21
        public int first_clear_reward_item_id;          // 22
        public int first_clear_reward_item_level;       // 23
        public int first_clear_reward_item_amount;      // 24
        public int treasure_box_comp_box_icon;          // 25
        public int treasure_box_comp_item_category;     // 26
        public int treasure_box_comp_item_icon;         // 27
        public int treasure_box_comp_item_id;           // 28
        public int treasure_box_comp_item_level;        // 29
        public int treasure_box_comp_item_amount;       // 30
        public int tips_table_id;                       // 33
        public int diver_inventory_expand;              // 34
        public int star1_score;         // 37
        public int star2_score;         // 38
        public int star3_score;         // 39
        public int continue_cost;       // 40
        public int skill_charge_ticket_enable_flag;     // 41
        public int skill_charge_ticket_limit_count;     // 42
        public int skill_all_charge_ticket_limit_count; // 43
    }

    /// <summary>
    /// Reward entry copied field by field from JSON_gameDataStageReward, holding up to four
    /// treasure boxes.
    /// </summary>
    public class StageReward {
        public int id;                              // 1            
        public int stage_id;                        // 2            
        public string comment;                      // 3   
        public int enable_date;                     // 4        
        public int disable_date;                    // 5       
        public double enable_time;                  // 6       
        public double disable_time;                 // 7      
        public int enable_weekday;                  // 8         
        public int treasure_box1_drop_rate;         // 9                
        public int treasure_box1_box_icon;          // 10            
        public int treasure_box1_item_category;     // 11                
        public int treasure_box1_item_icon;         // 12            
        public int treasure_box1_item_id;           // 13        
        public int treasure_box1_item_level;        // 14            
        public int treasure_box1_item_amount;       // 15            
        public int treasure_box2_drop_rate;         // 16                
        public int treasure_box2_box_icon;          // 17            
        public int treasure_box2_item_category;     // 18                
        public int treasure_box2_item_icon;         // 19            
        public int treasure_box2_item_id;           // 20        
        public int treasure_box2_item_level;        // 21            
        public int treasure_box2_item_amount;       // 22            
        public int treasure_box3_drop_rate;         // 23                
        public int treasure_box3_box_icon;          // 24            
        public int treasure_box3_item_category;     // 25                
        public int treasure_box3_item_icon;         // 26            
        public int treasure_box3_item_id;           // 27        
        public int treasure_box3_item_level;        // 28            
        public int treasure_box3_item_amount;       // 29            
        public int treasure_box4_drop_rate;         // 30            
        public int treasure_box4_box_icon;          // 31            
        public int treasure_box4_item_category;     // 32
        public int treasure_box4_item_icon;         // 33
        public int treasure_box4_item_id;           // 34       
        public int treasure_box4_item_level;        // 35            
        public int treasure_box4_item_amount;       // 36            

        /// <summary>
        /// Boxes are addressed 0 to 3 for boxes 1 to 4; any other index, negative or too large,
        /// falls back to box 1 rather than failing. The three accessors below follow the same rule.
        /// </summary>
        public int treasureBoxIcon(int n) {
            switch(n) {
                default:                                return treasure_box1_box_icon;
                case 0:                                 return treasure_box1_box_icon;
                case 1:                                 return treasure_box2_box_icon;
                case 2:                                 return treasure_box3_box_icon;
                case 3:                                 return treasure_box4_box_icon;
            }
        }

        public int treasureCategory(int n) {
            switch(n) {
                default:                                    return treasure_box1_item_category;
                case 0:                                     return treasure_box1_item_category;
                case 1:                                     return treasure_box2_item_category;
                case 2:                                     return treasure_box3_item_category;
                case 3:                                     return treasure_box4_item_category;
            }
        }

        public int treasureDropNum(int n) {
            switch(n) {
                default:                                    return treasure_box1_item_amount;
                case 0:                                     return treasure_box1_item_amount;
                case 1:                                     return treasure_box2_item_amount;
                case 2:                                     return treasure_box3_item_amount;
                case 3:                                     return treasure_box4_item_amount;
            }
        }

        public int treasureItemID(int n) {
            switch(n) {
                default:                                    return treasure_box1_item_id;
                case 0:                                     return treasure_box1_item_id;
                case 1:                                     return treasure_box2_item_id;
                case 2:                                     return treasure_box3_item_id;
                case 3:                                     return treasure_box4_item_id;
            }
        }
    }
    
    /// <summary>
    /// Both dictionaries are keyed by the JSON id; LoadArea indexes both with the same number, so a
    /// stage id and its reward id must match there.
    /// </summary>
    public Dictionary<int, StageInfo> StageInfoSet = new Dictionary<int, StageInfo>();
    public Dictionary<int, StageReward> StageRewardSet = new Dictionary<int, StageReward>();

    /// <summary>
    /// Grid coordinate with value equality; the copy constructor leaves 0,0 when handed null.
    /// </summary>
    [System.Serializable]
    public class Position {
        public int x;
        public int y;
        public Position() { }
        public Position(int x ,int y ) {
            this.x = x;
            this.y = y;
        }
        /// <summary>
        /// Null input is tolerated here and yields the origin instead of an exception.
        /// </summary>
        public Position(Position position)
        {
            if (position != null)
            {
                x = position.x;
                y = position.y;
            }
        }

        /// <summary>
        /// Equal only when the other object has exactly the same runtime type and both coordinates
        /// match.
        /// </summary>
        public override bool Equals(object obj) {
            if( obj == null || GetType() != obj.GetType() ) {
                return false;
            }
            
            Position p = (Position)obj;
            return x == p.x && y == p.y;
        }
        public bool Equals(int x, int y) {
            return this.x == x && this.y == y;
        }
        /// <summary>
        /// Manhattan distance: from (1, 2) to (4, 0) gives |1-4| + |2-0| = 5.
        /// </summary>
        public int Distance(int x, int y) {
            return Mathf.Abs(this.x - x) + Mathf.Abs(this.y - y);
        }
        public override string ToString() {
            return string.Format("[Position: x={0}, y={1}]", x, y);
        }
    }

    /// <summary>
    /// Element list built from every "gem" tag in the stage XML, in document order; "wgem" elements
    /// go to each WaveSet instead.
    /// </summary>
    [SerializeField]
	[HideInInspector]
    public List<ELEMENT> Gems = new List<ELEMENT>();

	/// <summary>
	/// Panel placement with status and coordinates; the eActionSet and "set" parsers store setPosX
	/// and setPosY as written, without the 1-based conversion used for cannons, while black-hole
	/// ranges fill it with 0-based x and y.
	/// </summary>
	[System.Serializable]
	public class SetPanel
	{
		public int status;
		public int x;
		public int y;
		~SetPanel () {}
	}

    /// <summary>
    /// Keyed by the eActionSet num attribute; when a num repeats, the first set read is kept.
    /// </summary>
    public Dictionary<int, ActionSet> ActionSets = new Dictionary<int, ActionSet>();

	/// <summary>
	/// Panels created by one enemy action number, read from the create children of an eActionSet.
	/// </summary>
	public class ActionSet
	{
		public int eActionNo;
		public List<SetPanel> panels = new List<SetPanel>();
		~ActionSet () {}
	}

	/// <summary>
	/// Panels from every "set" element in the stage XML, appended in document order.
	/// </summary>
	public List<SetPanel> InitSets = new List<SetPanel>();

    /// <summary>
    /// One scripted enemy turn; id comes from the turn's "no" attribute, and lockOn stays -1 unless
    /// a lockOn element sets it.
    /// </summary>
    [System.Serializable]
    public class Turn {
        public int id;                      // turn
        public string balloon = string.Empty;       // balloon
        public string warning;              // warning
        public int lockOn = -1;             // lockOn
        public string action;               // action
        public string actionName;           // actionName
        public int actionParam = 0;         // actionParam
        public string actionParamString;    // actionParamString
        public string actionColorParam;     // actionColorParam
        public string voice;                // voice
    }
    /// <summary>
    /// A run of turns with a label that jumps can target; jumpLabel[0] is taken on pass and
    /// jumpLabel[1], if present, otherwise (see ActionTable.JumpIndex).
    /// </summary>
    [System.Serializable]
    public class ActionBlock {
        public int totalTurn;
        public string label = string.Empty;
        public int loopCount; // loop
        public string condition = string.Empty; // if
        public List<string> jumpLabel = new List<string>();
        public List<Turn> turn = new List<Turn>();
        ~ActionBlock() {}

        // デバッグ用
        public string lastTurnAction {
            get {
                var last = turn.LastOrDefault();
                return last != null ? last.action : string.Empty;
            }
        }
        public override string ToString() {
            return string.Format("{0} : {1} (turns={2}, loop={3})", label, lastTurnAction, totalTurn, loopCount);
        }
    }
    /// <summary>
    /// Ordered list of action blocks for one enemy, looked up in ActionTables by id.
    /// </summary>
    [System.Serializable]
    public class ActionTable {
        public int id;
        public List<ActionBlock> actionBlocks = new List<ActionBlock>();
        ~ActionTable() {}

        // デバッグ用
        public override string ToString() {
            // Aggregate has no seed here, so it needs at least one block; with none it throws
            // instead of returning an empty string.
            string str = actionBlocks.Select(x => string.Format("{0}({1})", x.lastTurnAction, x.totalTurn)).Aggregate((a, b) => a + ", " + b);
            // Long summaries are cut to 60 characters plus "..." so the debug text stays short.
            if(60 < str.Length) {
                str = str.Substring(0, 60) + "...";
            }
            return string.Format("{0} : {1}", id, str);
        }
        /// <summary>
        /// Returns the index of the first block whose label equals the chosen jump label, or -1
        /// when the block has no jump labels, the fail branch is asked for but only one label
        /// exists, or no block carries that label. For a table made from an actionTemplate,
        /// JumpIndex(0) and JumpIndex(1) both return 1. blockIndex must be a valid index.
        /// </summary>
        public int JumpIndex(int blockIndex, bool isPass = true) {
            if(0 < actionBlocks[blockIndex].jumpLabel.Count) {
                int index = 0;
                if(!isPass) {
                    if(1 < actionBlocks[blockIndex].jumpLabel.Count) {
                        index = 1;
                    } else {
                        return -1;
                    }
                }
                string label = actionBlocks[blockIndex].jumpLabel[index];
                if(label == default(string)) {
                    return -1;
                }
                for(int i = 0; i < actionBlocks.Count; i++) {
                    if(actionBlocks[i].label == label) {
                        return i;
                    }
                }
            }
            return -1;
        }
        public string Condition(int blockIndex) {
            return actionBlocks[blockIndex].condition;
        }
    }

    /// <summary>
    /// Action tables keyed by id: XML tables use their id attribute, template tables use ids from
    /// getTableUID; for a repeated id the first table added is kept.
    /// </summary>
    public Dictionary<int, ActionTable> ActionTables = new Dictionary<int, ActionTable>();

    /// <summary>
    /// Counter behind getTableUID; only Reset sets it back to tableStartUID.
    /// </summary>
    private int tableUID;

    /// <summary>
    /// Base for everything a wave contains, carrying the wave id.
    /// </summary>
    [System.Serializable]
    public abstract class WaveObject {
        public int waveID;
    }
    [System.Serializable]
    public class Enemy : WaveObject {
        public int enemyID;
        public int actionTableID;
        public string actionTemplate = string.Empty;
        ~Enemy() {}
    }
    /// <summary>
    /// posX and posY are stored 0-based with rows flipped (posX - 1 and 8 - posY); the defaults of
    /// 1 apply only when the XML omits them.
    /// </summary>
    [System.Serializable]
    public class Cannon : WaveObject {
        public int type;
        public int blockIndex;
        public int posX = 1;
        public int posY = 1;
        public List<CannonBlock> blocks = new List<CannonBlock>();
        public List<string> changeParams = new List<string>();
        ~Cannon() {}
    }
    /// <summary>
    /// One step of a cannon's script; loopStart and loopEnd become true when the element is
    /// present, whatever its content.
    /// </summary>
    [System.Serializable]
    public class CannonBlock {
        public int turn;
        public int rotate;
        public bool loopStart;
        public bool loopEnd;
        public int counter;
        public List<string> changeParams = new List<string>();
        ~CannonBlock() {}
    }
    /// <summary>
    /// minRange and maxRange come straight from the XML; customRange holds the cells marked "1" in
    /// rangeShape, using the same 0-based, flipped coordinates as the position.
    /// </summary>
    [System.Serializable]
    public class BlackHole : WaveObject {
        public string type;
        public int minRange;
        public int maxRange;
        public int posX = 1;
        public int posY = 1;
        public List<SetPanel> customRange = new List<SetPanel>();
        ~BlackHole() {}
    }
    /// <summary>
    /// One enemy wave; extra marks waves loaded from extraWaveSet files, and no is assigned by
    /// UpdateEnemyWave (-1 for extra waves until one is inserted).
    /// </summary>
    [System.Serializable]
    public class WaveSet {
        public int id;
        public bool extra = false;
        public int no = 0;
        /// <summary>
        /// Stays -1 unless the wave has a "bgm" element.
        /// </summary>
        public int bgmID = -1;
        public string bgFileTop = string.Empty;
        public string type = string.Empty;
        public List<Enemy> enemies = new List<Enemy>();
        public List<Cannon> cannons = new List<Cannon>();
        public List<BlackHole> blackHoles = new List<BlackHole>();
        public List<ELEMENT> wave_gems = new List<ELEMENT>(); 
        ~WaveSet() {}
    }
    /// <summary>
    /// Waves in load order (main stage first, then each extra file); UpdateEnemyWave rebuilds this
    /// list.
    /// </summary>
    public List<WaveSet> WaveSets = new List<WaveSet>();

    /// <summary>
    /// Lock-on target rule: type, order and num come from attributes or child elements, and
    /// positions from reserve entries, converted to 0-based flipped coordinates.
    /// </summary>
    [System.Serializable]
    public class TargetSet {
        public int id;
        public string type = string.Empty;
        public string order = string.Empty;
        public int num;
        public List<Position> positions = new List<Position>();
        ~TargetSet() {}

        // デバッグ用
        public override string ToString() {
            // Types containing "position" list explicit cells, so the summary shows the position
            // count instead of num.
            return string.Format("{0} : {1}({2})", id, type, type.Contains("position") ? positions.Count : num);
        }
    }
    /// <summary>
    /// Keyed by the lockOnSet id attribute; a repeated id keeps the first set.
    /// </summary>
    public Dictionary<int, TargetSet> TargetSets = new Dictionary<int, TargetSet>();

    /// <summary>
    /// Links a stage's catalogue entry and reward to the stage XML name in set, with a running
    /// stage number.
    /// </summary>
    public class AreaStageInfo {
        public StageInfo info;
        public StageReward reward;
        public string set;
        public int StageNo;
    }

    /// <summary>
    /// One area from areadata: background, BGM and its stages in document order.
    /// </summary>
    public class Area {
        public int id;
        public string bgID;
        public int bgmID;
        public string balloon;
        public List<AreaStageInfo> stageList = new List<AreaStageInfo>();
    }
    /// <summary>
    /// Filled by LoadArea keyed by area id; a repeated id throws from Dictionary.Add.
    /// </summary>
    public Dictionary<int, Area> AreaSets = new Dictionary<int, Area>();

    /// <summary>
    /// Start gives the tutorial stage number 0; LoadArea numbers area stages from 1, so the two
    /// keys never meet.
    /// </summary>
    public AreaStageInfo TutorialStage = new AreaStageInfo();
    public AreaStageInfo EventStage = new AreaStageInfo();
    /// <summary>
    /// Keyed by StageNo, which LoadArea counts across all areas, not per area.
    /// </summary>
    public Dictionary<int, AreaStageInfo> AreaStageInfoSets = new Dictionary<int, AreaStageInfo>();

    /// <summary>
    /// Shape that LitJson maps the stage JSON into; field names must match the JSON keys, and
    /// tips_table_id arrives as a string.
    /// </summary>
    [System.Serializable]
    public class JSON_gameDataStage {
        public int id;
        public int area_id;
        public string chapter_title;
        public string stage_name;
        public int stage_attribution;
        public int battle_category;
        public int use_ap;
        public int get_coin;
        public int get_rank_exp;
        public int get_diver_exp;
        public int goddess_piece_type;
        public int goddess_piece_drop_rate;
        public int goddess_piece_droprate_id;
        public int goddess_piece_droprate_event;
        public int goddess_piece_droprate_tutorial;
        public int reward_id;
        public int reward_id_event;
        public int reward_id_tutorial;
        public int first_clear_reward_box_icon;
        public int first_clear_reward_item_category;
        public int first_clear_reward_item_icon;
        public int first_clear_reward_item_id;
        public int first_clear_reward_item_level;
        public int first_clear_reward_item_amount;
        public int treasure_box_comp_box_icon;
        public int treasure_box_comp_item_category;
        public int treasure_box_comp_item_icon;
        public int treasure_box_comp_item_id;
        public int treasure_box_comp_item_level;
        public int treasure_box_comp_item_amount;
        public string tips_table_id;
        public int diver_inventory_expand;
        public int continue_cost;
        public int star1_score;
        public int star2_score;
        public int star3_score;
        public int skill_charge_ticket_enable_flag;
        public int skill_charge_ticket_limit_count;
        public int skill_all_charge_ticket_limit_count;
    }
    /// <summary>
    /// Wrapper levels matching the JSON nesting: root with RESULT and GAME_DATA, then the
    /// gameDataStage array.
    /// </summary>
    [System.Serializable]
    public class JSON_GAME_DATA_STAGE {
        public List<JSON_gameDataStage> gameDataStage;
    }
    [System.Serializable]
    public class JSON_StageInfo {
        public int RESULT;
        public JSON_GAME_DATA_STAGE GAME_DATA;
    }

    /// <summary>
    /// Reward JSON row, mapped one to one onto StageReward.
    /// </summary>
    [System.Serializable]
    public class JSON_gameDataStageReward {
        public int id;
        public int stage_id;
        public string comment;
        public int enable_date;
        public int disable_date;
        public double enable_time;
        public double disable_time;
        public int enable_weekday;
        public int treasure_box1_drop_rate;
        public int treasure_box1_box_icon;
        public int treasure_box1_item_category;
        public int treasure_box1_item_icon;
        public int treasure_box1_item_id;
        public int treasure_box1_item_level;
        public int treasure_box1_item_amount;
        public int treasure_box2_drop_rate;
        public int treasure_box2_box_icon;
        public int treasure_box2_item_category;
        public int treasure_box2_item_icon;
        public int treasure_box2_item_id;
        public int treasure_box2_item_level;
        public int treasure_box2_item_amount;
        public int treasure_box3_drop_rate;
        public int treasure_box3_box_icon;
        public int treasure_box3_item_category;
        public int treasure_box3_item_icon;
        public int treasure_box3_item_id;
        public int treasure_box3_item_level;
        public int treasure_box3_item_amount;
        public int treasure_box4_drop_rate;
        public int treasure_box4_box_icon;
        public int treasure_box4_item_category;
        public int treasure_box4_item_icon;
        public int treasure_box4_item_id;
        public int treasure_box4_item_level;
        public int treasure_box4_item_amount;
    }
    [System.Serializable]
    public class JSON_GAME_DATA_REWARD {
        public List<JSON_gameDataStageReward> gameDataStageReward;
    }
    [System.Serializable]
    public class JSON_StageReward {
        public int RESULT;
        public JSON_GAME_DATA_REWARD GAME_DATA;
    }

    /// <summary>
    /// Fixes the tutorial entry's XML name and stage number when the component starts.
    /// </summary>
    void Start () {
        TutorialStage.set = "set_stage000";
        TutorialStage.StageNo = 0;
    }
    
    void Update () {
    }

    /// <summary>
    /// Clears per-stage collections and restarts table id generation; MoveFloorList and the other
    /// Info fields are handled by Load itself.
    /// </summary>
    public void Reset() {
        ActionSets.Clear();
        InitSets.Clear();
        Gems.Clear();
        ActionTables.Clear();
        WaveSets.Clear();
        TargetSets.Clear();

        Info.bgmNo = 0;
        
        // Restarting here makes the template ids of every loaded stage begin at 10001 again.
        tableUID = tableStartUID;
    }

    /// <summary>
    /// Returns the text of the first element with this tag anywhere in the document, or "0" when
    /// the tag is absent.
    /// </summary>
    string getString(XmlDocument doc, string tag) {
        XmlNodeList nodes = doc.GetElementsByTagName(tag);
        
        foreach (XmlNode node in nodes) {
            return node.InnerText;
        }

        return "0";
    }

    /// <summary>
    /// Parses getString's result, so a missing tag yields 0 and non-numeric text throws
    /// FormatException.
    /// </summary>
    int getInt(XmlDocument doc, string tag)
    {
        return int.Parse(getString(doc, tag));
    }

    /// <summary>
    /// Sets mapPath before Load so extra-wave files referenced by the stage are read from the same
    /// folder.
    /// </summary>
    public void LoadFromName(string name)
    {
        mapPath = PATH_NORMAL;

        Load(UnitySingleton<GameResourceManager>.Instance.LoadXML(name, PATH_NORMAL), name);
    }

    public void LoadFromNameSp(string name)
    {
        mapPath = PATH_SPECIAL;

        Load(UnitySingleton<GameResourceManager>.Instance.LoadXML(name, PATH_SPECIAL), name);
    }
    public void LoadFromNameSubstory(string name) {
        mapPath = PATH_SUBSTORY;
        
        Load(UnitySingleton<GameResourceManager>.Instance.LoadXML(name, PATH_SUBSTORY), name);
    }

    // SPステージを考慮したUEvent読み込み
    public void LoadEventFromNameSp(string name) {
        LoadEventFromName(name, PATH_SPECIAL);
    }
    public void LoadEventFromNameSubstory(string name) {
        LoadEventFromName(name, PATH_SUBSTORY);
    }
    /// <summary>
    /// Loads an index XML and passes the text of every "event" element, with the folder, to
    /// EventManager.LoadXML, one call per element in document order.
    /// </summary>
    void LoadEventFromName(string name, string path) {
        mapPath = path;
        string uEventText = UnitySingleton<GameResourceManager>.Instance.LoadXML(name, path);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(uEventText);
        XmlNodeList eventName = xmlDoc.GetElementsByTagName("event");
        foreach (XmlNode node in eventName) {
            SingletonMonoBehaviour<EventManager>.Instance.LoadXML(path, node.InnerText);
        }
    }

    /// <summary>
    /// Pre-increment: after Reset the calls return 10001, 10002 and so on.
    /// </summary>
    int getTableUID() {
        return ++tableUID;
    }

    /// <summary>
    /// Parses waves, lock-on sets, action tables and action sets from one document; extra selects
    /// the "game_ex" message category and marks the waves as extra. All found items are appended,
    /// so repeated calls accumulate.
    /// </summary>
    void LoadEnemyAI(XmlDocument xmlDoc, bool extra = false) {
        var category = extra ? "game_ex" : "game";
        // Registers the document's messages before parsing so that tagged warning and balloon text
        // below can be looked up in the same category.
        SingletonMonoBehaviour<MessageData>.Instance.AddInGameCategory(category, xmlDoc);
        XmlNodeList waveSetInfo = xmlDoc.GetElementsByTagName("waveSet");

        // ウェーブ情報ノードの子供走査
        foreach (XmlNode waveInfoNode in waveSetInfo) {
            // Each waveSet element becomes one WaveSet; unknown child elements are ignored.
            var waveSet = new WaveSet();
            waveSet.extra = extra;

            XmlNodeList waveInfo = waveInfoNode.ChildNodes;

            // ウェーブ要素ノードの子供走査
            foreach(XmlNode node in waveInfo) {
                if (node.Name == "enemy") {
                    var child = node.ChildNodes;
                    var info = new Enemy();

                    // Child elements are read in order, so a later actionTableID or actionTemplate
                    // replaces an earlier one.
                    foreach (XmlNode node1 in child) {
                        if(node1.Name == "enemyID") {
                            info.enemyID = int.Parse(node1.InnerText);
                        }
                        else if (node1.Name == "actionTableID") {
                            info.actionTableID = int.Parse(node1.InnerText);
                        }
                        else if (node1.Name == "actionTemplate") {
                            // Template format "first,second,action": needs at least three comma
                            // fields or the indexing throws. "3,2,A" gives block "_0" of 3 turns
                            // and block "_1" of 2 turns, each with one turn whose id is its turn
                            // count and whose action is A.
                            string[] actionArray = node1.InnerText.Split(',');
                            // Generated ids start above tableStartUID, and these tables are added
                            // before the XML action tables, so an XML table with the same id would
                            // be skipped later.
                            info.actionTableID = getTableUID();
                            var table = new ActionTable();
                            var block_1 = new ActionBlock();
                            var block_2 = new ActionBlock();
                            var turn_1 = new Turn();
                            var turn_2 = new Turn();
                            ActionTables.Add(info.actionTableID, table);
                            table.actionBlocks.Add(block_1);
                            table.actionBlocks.Add(block_2);

                            block_1.totalTurn = int.Parse(actionArray[0]);
                            block_1.label = "_0";
                            block_1.turn.Add(turn_1);
                            // Block "_0" jumps to "_1", and "_1" jumps to itself, so after the
                            // opening block the second block repeats.
                            block_1.jumpLabel.Add("_1");
                            turn_1.action = actionArray[2];
                            turn_1.id = block_1.totalTurn;

                            block_2.totalTurn = int.Parse(actionArray[1]);
                            block_2.label = "_1";
                            block_2.turn.Add(turn_2);
                            block_2.jumpLabel.Add("_1");
                            turn_2.action = actionArray[2];
                            turn_2.id = block_2.totalTurn;
                        }
                    }
                    waveSet.enemies.Add(info);
                }
                else if (node.Name == "cannon") {
                    var child = node.ChildNodes;
                    var info = new Cannon();

                    foreach (XmlNode node1 in child) {
                        if(node1.Name == "type") {
                            info.type = int.Parse(node1.InnerText);
                        } else if(node1.Name == "posX") {
                            // XML columns are 1-based; column 1 becomes x 0.
                            info.posX = int.Parse(node1.InnerText) - 1;
                        } else if(node1.Name == "posY") {
                            // XML rows count downward from 1; row 1 becomes y 7 and row 8 becomes
                            // y 0.
                            info.posY = 8 - int.Parse(node1.InnerText);
                        } else if(node1.Name == "changeParams") {
                            // The whole text is split on commas, with no trimming; empty text
                            // gives one empty entry.
                            info.changeParams = new List<string>(node1.InnerText.Split(','));
                        }

                        else if(node1.Name == "block") {
                            var child2 = node1.ChildNodes;
                            var data = new CannonBlock();

                            // Blocks are added in document order, which is the order the cannon
                            // script runs through them.
                            foreach(XmlNode node2 in child2) {
                                if(node2.Name == "turn") {
                                    data.turn = int.Parse(node2.InnerText);
                                } else if(node2.Name == "rotate") {
                                    data.rotate = int.Parse(node2.InnerText);
                                } else if(node2.Name == "changeParams") {
                                    data.changeParams = new List<string>(node2.InnerText.Split(','));
                                } else if(node2.Name == "loopStart") {
                                    data.loopStart = true;
                                } else if(node2.Name == "loopEnd") {
                                    data.loopEnd = true;
                                }
                            }

                            info.blocks.Add(data);
                        }
                    }

                    waveSet.cannons.Add(info);
                }
                else if (node.Name == "blackhole") {
                    var child = node.ChildNodes;
                    var info = new BlackHole();

                    foreach (XmlNode node1 in child) {
                        // Unknown children are ignored; posX and posY use the same 1-based,
                        // flipped conversion as cannons.
                        switch(node1.Name) {
                            case "type":
                                info.type = node1.InnerText;
                                break;
                            case "minRange":
                                info.minRange = int.Parse(node1.InnerText);
                                break;
                            case "maxRange":
                                info.maxRange = int.Parse(node1.InnerText);
                                break;
                            case "posX":
                                info.posX = int.Parse(node1.InnerText) - 1;
                                break;
                            case "posY":
                                info.posY = 8 - int.Parse(node1.InnerText);
                                break;
                            case "rangeShape":
                                XmlNodeList child2 = node1.ChildNodes;
                                // Rows fill y from 7 downward, matching the 8 - posY convention:
                                // the first row is y 7, the eighth y 0.
                                int y = 7;
                                foreach(XmlNode subNode in child2) {
                                    string[] nodes = subNode.InnerText.Split(',');
                                    for (int x = 0; x < 7; x++) {
                                        // Each row needs at least seven comma fields; only an
                                        // exact "1" marks a cell, so "1 " or "2" are skipped.
                                        if (nodes[x] != "1") { continue; }
                                        info.customRange.Add(new SetPanel() { x = x, y = y });
                                    }
                                    // Stops after the row written at y 0, so any ninth or later
                                    // row is ignored.
                                    if(--y < 0) { break; }
                                }
                                break;
                        }
                    }

                    waveSet.blackHoles.Add(info);
                }
                else if (node.Name == "bgm") {
                    waveSet.bgmID = int.Parse(node.InnerText);
                }
                else if (node.Name == "bgFileTop") {
                    waveSet.bgFileTop = node.InnerText;
                }
                else if (node.Name == "type") {
                    waveSet.type = node.InnerText;
                }
                // DIVERゴステージ専用セレクトパネルコード
                // red:w,red:f,red:wx5,blue:wx5,purple:wx5,re,bu,pu
                else if (node.Name == "wgem") {
                    // Each wgem adds one element to this wave's gem list, in document order.
                    waveSet.wave_gems.Add(ElementUtil.Element(node.InnerText));
                }
            }
            
            WaveSets.Add(waveSet);
        }

		// Lock-on sets are read from the whole document, not per wave, and shared by all waves.
		XmlNodeList targetSets = xmlDoc.GetElementsByTagName("lockOnSet");

        // ロックオン情報ノードの子供走査
        foreach (XmlNode subNode in targetSets) {
            var set = new TargetSet();
			XmlAttributeCollection attrs = subNode.Attributes;
			// The id attribute is required; without it the member access on null throws.
			set.id = int.Parse((attrs["id"] as XmlNode).InnerText);
			if(attrs["lockOnAtb"] != null) {
				set.type = (attrs["lockOnAtb"] as XmlNode).InnerText;
			}
			if(attrs["order"] != null) {
				set.order = (attrs["order"] as XmlNode).InnerText;
			}
			// TryParse leaves num at 0 on bad text instead of throwing, unlike the num child
			// element below.
			if(attrs["num"] != null) {
				int.TryParse((attrs["num"] as XmlNode).InnerText, out set.num);
			}

			XmlNodeList child = subNode.ChildNodes;

            // ロックオン要素ノードの子供走査
			foreach(XmlNode node in child) {
				// Child elements are read after the attributes, so they override lockOnAtb, num
				// and order given as attributes.
				if(node.Name == "lockOnAtb") {
					set.type = node.InnerText;
				} else if(node.Name == "reserve") {
					int posX = 0;
					int posY = 0;
					XmlAttributeCollection attr = node.Attributes;
					// Both x and y attributes must be present to use them; otherwise the setPosX
					// and setPosY children are read.
					if(attr["x"] != null && attr["y"] != null) {
						int.TryParse((attr["x"] as XmlNode).InnerText, out posX);
						int.TryParse((attr["y"] as XmlNode).InnerText, out posY);
					} else {
						XmlNodeList posInfo = node.ChildNodes;
						foreach(XmlNode node1 in posInfo) {
							if(node1.Name == "setPosX") {
								posX = int.Parse(node1.InnerText);
							} else if(node1.Name == "setPosY") {
								posY = int.Parse(node1.InnerText);
							}
						}
					}
					// Positions are 1-based, so a 0 or unparsed coordinate drops the entry; x 2, y
					// 3 becomes Position(1, 5).
					if(0 < posX && 0 < posY) {
						set.positions.Add(new Position(posX - 1, 8 - posY));
					}
				} else if(node.Name == "num") {
					set.num = int.Parse(node.InnerText);
				} else if(node.Name == "order") {
					set.order = node.InnerText;
				} else if(node.Name == "orderDesc") {
					// orderDesc stores its value with "Desc" appended, so "hp" becomes "hpDesc".
					set.order = node.InnerText + "Desc";
				}
			}

            // A repeated id keeps the set read first.
            if (!TargetSets.ContainsKey(set.id)) {
                TargetSets.Add(set.id, set);
            }
        }

        // Length of the message marker, used to cut it off the front of tagged text.
        int head = InGameMessageTag.Length;

        XmlNodeList actionList = xmlDoc.GetElementsByTagName("eActionTable");
        foreach (XmlNode subNode in actionList) {
            // Tables without an id attribute are skipped entirely.
            if(subNode.Attributes["id"] == null) {
				continue;
            }
            var table = new ActionTable();
			int ID = int.Parse((subNode.Attributes["id"] as XmlNode).InnerText);
			table.id = ID;

            XmlNodeList child = subNode.ChildNodes;       // 6

            // eActionTable要素ノードの子供走査
            foreach (XmlNode node in child) {
                if (node.Name == "eActionBlock") {
                    var block = new ActionBlock();
                    XmlNodeList child2 = node.ChildNodes; // 7
                    
                    // eActionBlock要素ノードの子供走査
                    foreach (XmlNode node2 in child2) {
                        if (node2.Name == "totalTurn") {
                            block.totalTurn = int.Parse(node2.InnerText);
                        } else if (node2.Name == "label") {
                            block.label = node2.InnerText;
                        } else if (node2.Name == "loopCount") {
                            block.loopCount = int.Parse(node2.InnerText);
                        } else if (node2.Name == "if") {
                            block.condition = node2.InnerText;
                        } else if (node2.Name == "jumpLabel") {
                            block.jumpLabel.Add(node2.InnerText);
                        }
                        else if (node2.Name == "turn") {
                            var turn = new Turn();
                            // Every turn element needs a "no" attribute, or reading it throws.
                            int noNum = int.Parse((node2.Attributes["no"] as XmlNode).InnerText);
                            turn.id = noNum;
                            
                            XmlNodeList childs = node2.ChildNodes;

                            // turn要素ノードの子供走査
                            foreach (XmlNode node3 in childs) {
                                if (node3.Name == "warning") {
                                    if (node3.InnerText != null) {
                                        if (node3.InnerText.Contains(InGameMessageTag)) {
                                            // The first head characters are dropped, so "[[ML]]12"
                                            // gives key "12"; this assumes the marker begins the
                                            // text.
                                            var messageIndex = node3.InnerText.Substring(head);
                                            turn.warning = MessageData.Instance.Get(category, messageIndex);
                                        } else {
                                            turn.warning = node3.InnerText;
                                        }
                                    }
                                }
                                else if (node3.Name == "lockOn") {
                                    turn.lockOn = int.Parse(node3.InnerText);
                                }
                                else if (node3.Name == "action") {
                                    turn.action = node3.InnerText;
                                }
                                else if (node3.Name == "actionName") {
                                    turn.actionName = node3.InnerText;
                                }
                                else if (node3.Name == "actionParam") {
                                    turn.actionParam = int.Parse(node3.InnerText);
                                }
                                else if (node3.Name == "actionParamString") {
                                    turn.actionParamString = node3.InnerText;
                                }
                                else if (node3.Name == "actionColorParam") {
                                    turn.actionColorParam = node3.InnerText;
                                }
                                else if (node3.Name == "balloon") {
                                    // Balloons use the same marker rule as warnings and the same
                                    // message category.
                                    if (node3.InnerText != null) {
                                        if (node3.InnerText.Contains(InGameMessageTag)) {
                                            var messageIndex = node3.InnerText.Substring(head);
                                            turn.balloon = MessageData.Instance.Get(category, messageIndex);
                                        } else {
                                            turn.balloon = node3.InnerText;
                                        }
                                    }
                                }
                                else if (node3.Name == "voice") {
                                    turn.voice = node3.InnerText;
                                }
                            }
                            // A second turn with the same no in one block is discarded, keeping
                            // the first.
                            if(block.turn.Any(x => x.id == turn.id)) { continue; }
                            block.turn.Add(turn);
                        }
                    }
                    table.actionBlocks.Add(block);
                }
            }

			// A table id already present, including a generated template id, keeps the earlier
			// table.
			if(!ActionTables.ContainsKey(ID)) {
                ActionTables.Add(ID, table);
			}
        }
        
		XmlNodeList actionSetList = xmlDoc.GetElementsByTagName ("eActionSet");
		foreach (XmlNode node in actionSetList) {
			// The num attribute is required and becomes the ActionSets key.
			int num = int.Parse((node.Attributes["num"] as XmlNode).InnerText);
			var set = new ActionSet();
			XmlNodeList child = node.ChildNodes;

			// eActionSet要素ノードの子供走査
			foreach(XmlNode node1 in child) {
				if(node1.Name == "eActionNo") {
					set.eActionNo = int.Parse(node1.InnerText);
				} else if(node1.Name == "create") {
					XmlNodeList child2 = node1.ChildNodes;
					// Each create element becomes one panel, with status and coordinates as
					// written.
					var set2 = new SetPanel();

					// create要素ノードの子供走査
					foreach(XmlNode node2 in child2) {
						if(node2.Name == "setPanelStatus") {
							set2.status = int.Parse(node2.InnerText);
						} else if(node2.Name == "setPosX") {
							set2.x = int.Parse(node2.InnerText);
						} else if(node2.Name == "setPosY") {
							set2.y = int.Parse(node2.InnerText);
						}
					}
					set.panels.Add(set2);
				}
			}
            if (!ActionSets.ContainsKey(num)) {
                ActionSets.Add(num, set);
            }
		}
    }

    /// <summary>
    /// Loads an extra-wave file from the folder in mapPath and parses it as extra, so its waves are
    /// marked extra and its messages go to the "game_ex" category.
    /// </summary>
    void LoadEnemyAI(string ai) {
        string text = UnitySingleton<GameResourceManager>.Instance.LoadXML(ai, mapPath);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        LoadEnemyAI(doc, true);
    }

    /// <summary>
    /// Numbers normal waves 0, 1, 2 in order and marks extras -1. With useExtra and at least one
    /// extra wave, WaveSets becomes the normal waves with one chosen extra placed right after the
    /// normal wave at insertIndex; otherwise it becomes the normal waves alone, so unchosen extras
    /// are dropped from WaveSets.
    /// </summary>
    public void UpdateEnemyWave(bool useExtra) {
        List<WaveSet> normalSet = new List<WaveSet>();
        List<WaveSet> extraSet = new List<WaveSet>();
        int normalSetNo = 0;
        foreach(WaveSet set in WaveSets) {
            if(set.extra) {
                set.no = -1;
                extraSet.Add(set);
            } else {
                set.no = normalSetNo++;
                normalSet.Add(set);
            }
        }
        // Needs the GameSystem field and GlobalParamObject singletons available when an extra wave
        // is used.
        if(useExtra && 0 < extraSet.Count) {
            GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
            int extraSetNum, insertIndex;
            // On a resumed game the earlier choice is unpacked from ExtraDropInfo: the low 8 bits
            // give the extra index and the rest the insert index.
            if(SingletonMonoBehaviour<GameSystem>.Instance.field.IsResumeStart()) {
                extraSetNum = globalParam.ExtraDropInfo & 0xff;
                insertIndex = globalParam.ExtraDropInfo >> 8;
            } else {
                // Unity's integer Random.Range excludes its maximum, so extraSetNum is 0 to
                // extraSet.Count - 1 and insertIndex is 0 to normalSet.Count - 2, never the last
                // normal wave when there are two or more.
                extraSetNum = Random.Range(0, extraSet.Count);
                insertIndex = Random.Range(0, normalSet.Count - 1);
                // Packs the choice for resume: extra 2 after wave 3 stores 2 + (3 << 8) = 770, and
                // 770 & 0xff = 2, 770 >> 8 = 3. The pack holds while extraSetNum is under 256.
                globalParam.ExtraDropInfo = extraSetNum + (insertIndex << 8);
            }
            // ExtraWave込みでウェーブ順を組み立てる
            WaveSets.Clear();
            for(int i = 0; i < normalSet.Count; i++) {
                WaveSets.Add(normalSet[i]);
                if(i == insertIndex) {
                    // The extra wave takes the no of the normal wave it follows, so both report
                    // the same index.
                    extraSet[extraSetNum].no = normalSet[i].no; // ExtraWaveにインデックス情報を付加
                    WaveSets.Add(extraSet[extraSetNum]);
                }
            }
        } else {
            WaveSets = normalSet;
        }
    }

    /// <summary>
    /// Folder used by LoadEnemyAI(string) for extra-wave files; set by the LoadFromName and
    /// LoadEventFromName methods, not by Load.
    /// </summary>
    string mapPath;

    /// <summary>
    /// Order matters: Reset first, then the header, field and floors, then waves and tables from
    /// this document, then extra files, then initial panels. categoryName is not read here.
    /// Malformed XML or a non-numeric value throws partway, leaving partial data.
    /// </summary>
    public void Load(string text, string categoryName) {
        Reset ();
        
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);

        // getInt returns 0 for a missing tag.
        Info.bgmNo = getInt(doc, "bgmNo");
        Info.gemSeed = getInt(doc, "gemSeed");
        Info.gemRandom = getInt(doc, "gemRandomSeed");
        Info.extraWaveSetLevel   = getInt(doc, "extraWaveSetLevel");
        // Missing image tags yield the string "0", not an empty string.
        Info.BackImageName = getString(doc, "bgFileBack");
        Info.FrontImageName = getString(doc, "bgFileFront");
		//テスト用
		Info.bgFileTopA = getString(doc, "bgFileTopA");
		Info.bgFileTopB = getString(doc, "bgFileTopB");
		Info.bgFileTopC = getString(doc, "bgFileTopC");
        Info.gameTurn = getInt(doc, "gameTurn");

        // GetElementsByTagName matches exact names anywhere in the document, so "wgem" elements
        // are not included.
        XmlNodeList gems = doc.GetElementsByTagName("gem");
        foreach (XmlNode node in gems) {
            Gems.Add(ElementUtil.Element(node.InnerText));
        }

        // Each shapeArray element supplies one field row of seven comma values; fewer values
        // throw.
        XmlNodeList nodeList = doc.GetElementsByTagName("shapeArray");
        int i = 0;
        
        for (i = 0; i < 9; i++) {
            for (int j = 0; j < 7; j++) {
                Info.fieldData[i, j] = 0;
            }
        }
        
        MoveFloorList.Clear();
        // The first shapeArray fills row 1; the break at 9 keeps at most eight rows and ignores
        // the rest.
        i = 1;
        foreach (XmlNode node in nodeList) {
            string[] values = node.InnerText.Split(',');
            
            for (int j = 0; j < 7; j++) {
                Info.fieldData[i, j] = (short)int.Parse (values [j]);
            }
            i++;
            if(9 <= i) { break; }
        }

        // Each moveFloor becomes one MoveFloor per start cell found in its grid, all sharing its
        // priority and dist.
        XmlNodeList moveFloorNodeList = doc.GetElementsByTagName("moveFloor");
        foreach (XmlNode moveFloorNode in moveFloorNodeList) {
            // The priority attribute is required, or reading it throws.
            int priority = int.Parse((moveFloorNode.Attributes["priority"] as XmlNode).InnerText);
            int dist = 1;
            int yIndex = 1;
            XmlNodeList moveFloorChildNodeList = moveFloorNode.ChildNodes;

            List<MoveCell> calcMoveCellList = new List<MoveCell>();
            foreach (XmlNode moveFloorChildNode in moveFloorChildNodeList) {
                // Each moveArray is one row of seven tokens; rows are counted from yIndex 1, so
                // the first row maps to y 7.
                if (moveFloorChildNode.Name == "moveArray") {
                    string[] moveArrayChild = moveFloorChildNode.InnerText.Split(',');
                    for (int xIndex = 0; xIndex < 7; xIndex++) {
                        // "--" marks a cell outside the path; every other token becomes a cell.
                        if (moveArrayChild[xIndex] != "--") {
                            MoveCell moveCell = new MoveCell(xIndex, 8 - yIndex);
                            // Type letters are checked in the order s, e, c, so a token with both
                            // "s" and "e" becomes a start cell only.
                            if (moveArrayChild[xIndex].Contains("s")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.START;
                            } else if (moveArrayChild[xIndex].Contains("e")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.END;
                            } else if (moveArrayChild[xIndex].Contains("c")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.CONNECT;
                            }

                            // Direction letters are checked in the order u, r, d, l and only the
                            // first match is kept. UP means y + 1, which with flipped rows is the
                            // moveArray row above.
                            if (moveArrayChild[xIndex].Contains("u")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.UP;
                            } else if (moveArrayChild[xIndex].Contains("r")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.RIGHT;
                            } else if (moveArrayChild[xIndex].Contains("d")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.DOWN;
                            } else if (moveArrayChild[xIndex].Contains("l")) {
                                moveCell.flag = moveCell.flag | MOVE_FLAG.LEFT;
                            }
                            calcMoveCellList.Add(moveCell);
                        }
                    }
                    // Only moveArray children advance the row, so dist elements between rows do
                    // not shift positions.
                    yIndex++;
                } else if (moveFloorChildNode.Name == "dist") {
                    dist = int.Parse(moveFloorChildNode.InnerText);
                }
            }

            List<List<MoveCell>> listList = new List<List<MoveCell>>();
            // Walking backwards lets each start cell leave the pool without shifting cells still
            // to be visited; start cells therefore appear in listList in reverse document order.
            for (int moveCellIndex = calcMoveCellList.Count - 1; moveCellIndex >= 0; moveCellIndex--) {
                if (calcMoveCellList[moveCellIndex].IsStart()) {
                    List<MoveCell> moveCellList = new List<MoveCell>();
                    moveCellList.Add(calcMoveCellList[moveCellIndex]);
                    calcMoveCellList.Remove(calcMoveCellList[moveCellIndex]);
                    listList.Add(moveCellList);
                }
            }

            // Paths are grown one after another from a shared pool, so a cell taken by one path is
            // unavailable to later ones.
            foreach (List<MoveCell> moveList in listList) {
                // 捨てられるかも知れない道にかまけて、時間切れになる場合があるので
                // 事前にreturnしてる数から工夫なしの予測値を計算
                for (int remindRoad = calcMoveCellList.Count, roadIndex = 0; roadIndex < remindRoad; roadIndex++) {
                    int listLastIndex = moveList.Count - 1;
                    int tipX = moveList[listLastIndex].position.x;
                    int tipY = moveList[listLastIndex].position.y;

                    // The tip's direction decides which neighbour is searched: from tip (0, 7)
                    // with RIGHT the cell at (1, 7) is taken; if that cell has DOWN, the next pass
                    // takes (1, 6).
                    for (int calcIndex = 0; calcIndex < calcMoveCellList.Count; calcIndex++) {
                        MoveCell moveCell = calcMoveCellList[calcIndex];
                        if ((moveList[listLastIndex].flag & MOVE_FLAG.UP) != 0) {
                            if (moveCell.position.x == tipX && moveCell.position.y == tipY + 1) {
                                moveList.Add(calcMoveCellList[calcIndex]);
                                calcMoveCellList.Remove(calcMoveCellList[calcIndex]);
                                break;
                            }
                        } else if ((moveList[listLastIndex].flag & MOVE_FLAG.RIGHT) != 0) {
                            if (moveCell.position.x == tipX + 1 && moveCell.position.y == tipY) {
                                moveList.Add(calcMoveCellList[calcIndex]);
                                calcMoveCellList.Remove(calcMoveCellList[calcIndex]);
                                break;
                            }
                        } else if ((moveList[listLastIndex].flag & MOVE_FLAG.DOWN) != 0) {
                            if (moveCell.position.x == tipX && moveCell.position.y == tipY - 1) {
                                moveList.Add(calcMoveCellList[calcIndex]);
                                calcMoveCellList.Remove(calcMoveCellList[calcIndex]);
                                break;
                            }
                        } else if ((moveList[listLastIndex].flag & MOVE_FLAG.LEFT) != 0) {
                            if (moveCell.position.x == tipX - 1 && moveCell.position.y == tipY) {
                                moveList[moveList.Count - 1].flag = moveList[moveList.Count - 1].flag | MOVE_FLAG.LEFT;
                                moveList.Add(calcMoveCellList[calcIndex]);
                                calcMoveCellList.Remove(calcMoveCellList[calcIndex]);
                                break;
                            }
                        }
                    }
                }

                var moveFloor = new MoveFloor();
                moveFloor.priority = priority;
                moveFloor.dist = dist;
                moveFloor.moveList = moveList;
                // A path holding only its start cell is still added, with no further cells.
                MoveFloorList.Add(moveFloor);
            }
        }

        // Main waves are parsed before extra files so WaveSets lists the normal and extra waves in
        // that order.
        LoadEnemyAI(doc);

        // Each extraWaveSet element names a file loaded from mapPath; the "extraWaveSet" tag is
        // looked up as an element here, not through Info.extraWaveSet.
        XmlNodeList extraWaves = doc.GetElementsByTagName("extraWaveSet");

        foreach(XmlNode node in extraWaves) {
            LoadEnemyAI(node.InnerText);
        }

        // Every element named "set" anywhere in the stage XML becomes one initial panel, children
        // read in order.
        XmlNodeList initSets = doc.GetElementsByTagName ("set");
        foreach (XmlNode node in initSets) {
            XmlNodeList child = node.ChildNodes;
            var set = new SetPanel();

            foreach (XmlNode node1 in child) {
                if(node1.Name == "initSetStatus") {
                    set.status = int.Parse(node1.InnerText);
                } else if(node1.Name == "setPosX") {
                    set.x = int.Parse(node1.InnerText);
                } else if(node1.Name == "setPosY") {
                    set.y = int.Parse(node1.InnerText);
                }
            }
            InitSets.Add(set);
        }
    }
    /// <summary>
    /// Loads the reward JSON before the stage JSON, both from Resources; a missing asset leaves the
    /// TextAsset null and the .text access throws.
    /// </summary>
    public void LoadStageInfoReward() {
        string infoPath = "json/stage_reward";
        TextAsset rewardText = Resources.Load(infoPath) as TextAsset;
        LoadStageRewardJson(rewardText.text);

        string rewardPath = "json/stage";
        TextAsset stageText = Resources.Load(rewardPath) as TextAsset;
        LoadStageInfoJson(stageText.text);
    }
    /// <summary>
    /// Rebuilds StageInfoSet from JSON after a MenuUtil tag conversion; a repeated id throws from
    /// Dictionary.Add, as does a non-numeric tips_table_id from int.Parse.
    /// </summary>
    public void LoadStageInfoJson(string text) {
        MenuUtil.ReplaceTagToBR(ref text);
        JSON_StageInfo stageInfoJson = LitJson.JsonMapper.ToObject<JSON_StageInfo>(text);
        
        StageInfoSet.Clear();
        foreach(JSON_gameDataStage jsonStage in stageInfoJson.GAME_DATA.gameDataStage) {
            StageInfo stage = new StageInfo();
            stage.id = jsonStage.id;
            stage.area_id = jsonStage.area_id;
            stage.chapter_title = jsonStage.chapter_title;
            stage.stage_name = jsonStage.stage_name;
            // Numbers 0 to 4 map to WHITE, RED, BLUE, GREEN and PURPLE; every other number becomes
            // LIFE.
            switch(jsonStage.stage_attribution) {
                case 0:
                    stage.stage_attribution = ELEMENT.WHITE;
                    break;
                case 1:
                    stage.stage_attribution = ELEMENT.RED;
                    break;
                case 2:
                    stage.stage_attribution = ELEMENT.BLUE;
                    break;
                case 3:
                    stage.stage_attribution = ELEMENT.GREEN;
                    break;
                case 4:
                    stage.stage_attribution = ELEMENT.PURPLE;
                    break;
                default:
                    stage.stage_attribution = ELEMENT.LIFE;
                    break;
            }
            stage.battle_category = jsonStage.battle_category;
            stage.use_ap = jsonStage.use_ap;
            stage.get_coin = jsonStage.get_coin;
            stage.get_rank_exp = jsonStage.get_rank_exp;
            stage.get_diver_exp = jsonStage.get_diver_exp;
            stage.goddess_piece_type = jsonStage.goddess_piece_type;
            stage.goddess_piece_drop_rate = jsonStage.goddess_piece_drop_rate;
            stage.goddess_piece_droprate_id = jsonStage.goddess_piece_droprate_id;
            stage.goddess_piece_droprate_event = jsonStage.goddess_piece_droprate_event;
            stage.goddess_piece_droprate_tutorial = jsonStage.goddess_piece_droprate_tutorial;
            stage.reward_id = jsonStage.reward_id;
            stage.reward_id_event = jsonStage.reward_id_event;
            stage.reward_id_tutorial = jsonStage.reward_id_tutorial;
            stage.first_clear_reward_box_icon = jsonStage.first_clear_reward_box_icon;
            stage.first_clear_reward_item_category = jsonStage.first_clear_reward_item_category;
            stage.first_clear_reward_item_icon = jsonStage.first_clear_reward_item_icon;
            stage.first_clear_reward_item_id = jsonStage.first_clear_reward_item_id;
            stage.first_clear_reward_item_level = jsonStage.first_clear_reward_item_level;
            stage.first_clear_reward_item_amount = jsonStage.first_clear_reward_item_amount;
            stage.treasure_box_comp_box_icon = jsonStage.treasure_box_comp_box_icon;
            stage.treasure_box_comp_item_category = jsonStage.treasure_box_comp_item_category;
            stage.treasure_box_comp_item_icon = jsonStage.treasure_box_comp_item_icon; 
            stage.treasure_box_comp_item_id = jsonStage.treasure_box_comp_item_id;
            stage.treasure_box_comp_item_level = jsonStage.treasure_box_comp_item_level;
            stage.treasure_box_comp_item_amount = jsonStage.treasure_box_comp_item_amount;
            stage.tips_table_id = int.Parse(jsonStage.tips_table_id);
            stage.diver_inventory_expand = jsonStage.diver_inventory_expand;
            stage.star1_score = jsonStage.star1_score;
            stage.star2_score = jsonStage.star2_score;
            stage.star3_score = jsonStage.star3_score;
            stage.continue_cost = jsonStage.continue_cost;
            stage.skill_charge_ticket_enable_flag = jsonStage.skill_charge_ticket_enable_flag;
            stage.skill_charge_ticket_limit_count = jsonStage.skill_charge_ticket_limit_count;
            stage.skill_all_charge_ticket_limit_count = jsonStage.skill_all_charge_ticket_limit_count;
            StageInfoSet.Add(jsonStage.id, stage);
        }
    }
    /// <summary>
    /// Builds the JSON rows from StageInfoSet in dictionary enumeration order and overwrites the
    /// file at path.
    /// </summary>
    public void WriteStageInfoJson(string path) {
        JSON_StageInfo stageInfoJson = new JSON_StageInfo();
        stageInfoJson.GAME_DATA = new JSON_GAME_DATA_STAGE();
        stageInfoJson.GAME_DATA.gameDataStage = new List<JSON_gameDataStage>();
        foreach(KeyValuePair<int, StageInfo> kvp in StageInfoSet) {
            StageInfo stage = kvp.Value;
            JSON_gameDataStage jsonStage = new JSON_gameDataStage();
            jsonStage.id = stage.id;
            jsonStage.area_id = stage.area_id;
            jsonStage.chapter_title = stage.chapter_title;
            jsonStage.stage_name = stage.stage_name;
            // The reverse of the load mapping; LIFE and any other element are written as 9, which
            // loads back as LIFE.
            switch(stage.stage_attribution) {
                case ELEMENT.WHITE:
                    jsonStage.stage_attribution = 0;
                    break;
                case ELEMENT.RED:
                    jsonStage.stage_attribution = 1;
                    break;
                case ELEMENT.BLUE:
                    jsonStage.stage_attribution = 2;
                    break;
                case ELEMENT.GREEN:
                    jsonStage.stage_attribution = 3;
                    break;
                case ELEMENT.PURPLE:
                    jsonStage.stage_attribution = 4;
                    break;
                default:
                    jsonStage.stage_attribution = 9;
                    break;
            }
            jsonStage.battle_category = stage.battle_category;
            jsonStage.use_ap = stage.use_ap;
            jsonStage.get_coin = stage.get_coin;
            jsonStage.get_rank_exp = stage.get_rank_exp;
            jsonStage.get_diver_exp = stage.get_diver_exp;
            jsonStage.goddess_piece_type = stage.goddess_piece_type;
            jsonStage.goddess_piece_drop_rate = stage.goddess_piece_drop_rate;
            jsonStage.goddess_piece_droprate_id = stage.goddess_piece_droprate_id;
            jsonStage.goddess_piece_droprate_event = stage.goddess_piece_droprate_event;
            jsonStage.goddess_piece_droprate_tutorial = stage.goddess_piece_droprate_tutorial;
            jsonStage.reward_id = stage.reward_id;
            jsonStage.reward_id_event = stage.reward_id_event;
            jsonStage.reward_id_tutorial = stage.reward_id_tutorial;
            jsonStage.first_clear_reward_box_icon = stage.first_clear_reward_box_icon;
            jsonStage.first_clear_reward_item_category = stage.first_clear_reward_item_category;
            jsonStage.first_clear_reward_item_icon = stage.first_clear_reward_item_icon;
            jsonStage.first_clear_reward_item_id = stage.first_clear_reward_item_id;
            jsonStage.first_clear_reward_item_level = stage.first_clear_reward_item_level;
            jsonStage.first_clear_reward_item_amount = stage.first_clear_reward_item_amount;
            jsonStage.treasure_box_comp_box_icon = stage.treasure_box_comp_box_icon;
            jsonStage.treasure_box_comp_item_category = stage.treasure_box_comp_item_category;
            jsonStage.treasure_box_comp_item_icon = stage.treasure_box_comp_item_icon; 
            jsonStage.treasure_box_comp_item_id = stage.treasure_box_comp_item_id;
            jsonStage.treasure_box_comp_item_level = stage.treasure_box_comp_item_level;
            jsonStage.treasure_box_comp_item_amount = stage.treasure_box_comp_item_amount;
            // The int is written back as a string to match the JSON field type.
            jsonStage.tips_table_id = stage.tips_table_id + string.Empty;
            jsonStage.diver_inventory_expand = stage.diver_inventory_expand;
            jsonStage.star1_score = stage.star1_score;
            jsonStage.star2_score = stage.star2_score;
            jsonStage.star3_score = stage.star3_score;
            // The skill charge ticket fields are copied as read on load.
            jsonStage.continue_cost = stage.continue_cost;
            jsonStage.skill_charge_ticket_enable_flag = stage.skill_charge_ticket_enable_flag;
            jsonStage.skill_charge_ticket_limit_count = stage.skill_charge_ticket_limit_count;
            jsonStage.skill_all_charge_ticket_limit_count = stage.skill_all_charge_ticket_limit_count;
            stageInfoJson.GAME_DATA.gameDataStage.Add(jsonStage);

        }

        // The serialized text goes through MenuUtil.ReplaceBRToTag before writing.
        string text = LitJson.JsonMapper.ToJson(stageInfoJson);
        MenuUtil.ReplaceBRToTag(ref text);
        // StreamWriter creates the file or replaces its contents; WriteLine adds a trailing
        // newline.
        StreamWriter sw = new StreamWriter(path);
        sw.WriteLine(text);
        sw.Close();
        sw.Dispose();
    }
    /// <summary>
    /// Rebuilds StageRewardSet keyed by reward id; MenuUtil.ReplaceBRToTag is applied before
    /// parsing, and a repeated id throws from Dictionary.Add.
    /// </summary>
    public void LoadStageRewardJson(string text) {
        MenuUtil.ReplaceBRToTag(ref text);
        JSON_StageReward stageRewardJson = LitJson.JsonMapper.ToObject<JSON_StageReward>(text);
        
        StageRewardSet.Clear();
        foreach(JSON_gameDataStageReward jsonReward in stageRewardJson.GAME_DATA.gameDataStageReward) {
            StageReward reward = new StageReward();
            reward.id = jsonReward.id;
            reward.stage_id = jsonReward.stage_id;
            reward.comment = jsonReward.comment;
            reward.enable_date = jsonReward.enable_date;
            reward.disable_date = jsonReward.disable_date;
            reward.enable_time = jsonReward.enable_time;
            reward.disable_time = jsonReward.disable_time;
            reward.enable_weekday = jsonReward.enable_weekday;
            reward.treasure_box1_drop_rate = jsonReward.treasure_box1_drop_rate;
            reward.treasure_box1_box_icon = jsonReward.treasure_box1_box_icon;
            reward.treasure_box1_item_category = jsonReward.treasure_box1_item_category;
            reward.treasure_box1_item_icon = jsonReward.treasure_box1_item_icon;
            reward.treasure_box1_item_id = jsonReward.treasure_box1_item_id;
            reward.treasure_box1_item_level = jsonReward.treasure_box1_item_level;
            reward.treasure_box1_item_amount = jsonReward.treasure_box1_item_amount;
            reward.treasure_box2_drop_rate = jsonReward.treasure_box2_drop_rate;
            reward.treasure_box2_box_icon = jsonReward.treasure_box2_box_icon;
            reward.treasure_box2_item_category = jsonReward.treasure_box2_item_category;
            reward.treasure_box2_item_icon = jsonReward.treasure_box2_item_icon;
            reward.treasure_box2_item_id = jsonReward.treasure_box2_item_id;
            reward.treasure_box2_item_level = jsonReward.treasure_box2_item_level;
            reward.treasure_box2_item_amount = jsonReward.treasure_box2_item_amount;
            reward.treasure_box3_drop_rate = jsonReward.treasure_box3_drop_rate;
            reward.treasure_box3_box_icon = jsonReward.treasure_box3_box_icon;
            reward.treasure_box3_item_category = jsonReward.treasure_box3_item_category;
            reward.treasure_box3_item_icon = jsonReward.treasure_box3_item_icon;
            reward.treasure_box3_item_id = jsonReward.treasure_box3_item_id;
            reward.treasure_box3_item_level = jsonReward.treasure_box3_item_level;
            reward.treasure_box3_item_amount = jsonReward.treasure_box3_item_amount;
            reward.treasure_box4_drop_rate = jsonReward.treasure_box4_drop_rate;
            reward.treasure_box4_box_icon = jsonReward.treasure_box4_box_icon;
            reward.treasure_box4_item_category = jsonReward.treasure_box4_item_category;
            reward.treasure_box4_item_icon = jsonReward.treasure_box4_item_icon;
            reward.treasure_box4_item_id = jsonReward.treasure_box4_item_id;
            reward.treasure_box4_item_level = jsonReward.treasure_box4_item_level;
            reward.treasure_box4_item_amount = jsonReward.treasure_box4_item_amount;
            StageRewardSet.Add(jsonReward.id, reward);
        }
    }
    /// <summary>
    /// Mirrors WriteStageInfoJson for rewards: rows in dictionary order, tag conversion, then the
    /// file at path is overwritten.
    /// </summary>
    public void WriteStageRewardJson(string path) {
        JSON_StageReward stageRewardJson = new JSON_StageReward();
        stageRewardJson.GAME_DATA = new JSON_GAME_DATA_REWARD();
        stageRewardJson.GAME_DATA.gameDataStageReward = new List<JSON_gameDataStageReward>();
        foreach(KeyValuePair<int, StageReward> kvp in StageRewardSet) {
            StageReward reward = kvp.Value;
            JSON_gameDataStageReward jsonReward = new JSON_gameDataStageReward();
            jsonReward.id = reward.id;
            jsonReward.stage_id = reward.stage_id;
            jsonReward.comment = reward.comment;
            jsonReward.enable_date = reward.enable_date;
            jsonReward.disable_date = reward.disable_date;
            jsonReward.enable_time = reward.enable_time;
            jsonReward.disable_time = reward.disable_time;
            jsonReward.enable_weekday = reward.enable_weekday;
            jsonReward.treasure_box1_drop_rate = reward.treasure_box1_drop_rate;
            jsonReward.treasure_box1_box_icon = reward.treasure_box1_box_icon;
            jsonReward.treasure_box1_item_category = reward.treasure_box1_item_category;
            jsonReward.treasure_box1_item_icon = reward.treasure_box1_item_icon;
            jsonReward.treasure_box1_item_id = reward.treasure_box1_item_id;
            jsonReward.treasure_box1_item_level = reward.treasure_box1_item_level;
            jsonReward.treasure_box1_item_amount = reward.treasure_box1_item_amount;
            jsonReward.treasure_box2_drop_rate = reward.treasure_box2_drop_rate;
            jsonReward.treasure_box2_box_icon = reward.treasure_box2_box_icon;
            jsonReward.treasure_box2_item_category = reward.treasure_box2_item_category;
            jsonReward.treasure_box2_item_icon = reward.treasure_box2_item_icon;
            jsonReward.treasure_box2_item_id = reward.treasure_box2_item_id;
            jsonReward.treasure_box2_item_level = reward.treasure_box2_item_level;
            jsonReward.treasure_box2_item_amount = reward.treasure_box2_item_amount;
            jsonReward.treasure_box3_drop_rate = reward.treasure_box3_drop_rate;
            jsonReward.treasure_box3_box_icon = reward.treasure_box3_box_icon;
            jsonReward.treasure_box3_item_category = reward.treasure_box3_item_category;
            jsonReward.treasure_box3_item_icon = reward.treasure_box3_item_icon;
            jsonReward.treasure_box3_item_id = reward.treasure_box3_item_id;
            jsonReward.treasure_box3_item_level = reward.treasure_box3_item_level;
            jsonReward.treasure_box3_item_amount = reward.treasure_box3_item_amount;
            jsonReward.treasure_box4_drop_rate = reward.treasure_box4_drop_rate;
            jsonReward.treasure_box4_box_icon = reward.treasure_box4_box_icon;
            jsonReward.treasure_box4_item_category = reward.treasure_box4_item_category;
            jsonReward.treasure_box4_item_icon = reward.treasure_box4_item_icon;
            jsonReward.treasure_box4_item_id = reward.treasure_box4_item_id;
            jsonReward.treasure_box4_item_level = reward.treasure_box4_item_level;
            jsonReward.treasure_box4_item_amount = reward.treasure_box4_item_amount;
            stageRewardJson.GAME_DATA.gameDataStageReward.Add(jsonReward);

        }
        string text = LitJson.JsonMapper.ToJson(stageRewardJson);
        MenuUtil.ReplaceBRToTag(ref text);
        StreamWriter sw = new StreamWriter(path);
        sw.WriteLine(text);
        sw.Close();
        sw.Dispose();
    }
    /// <summary>
    /// Rebuilds the area tables from areadata.xml; StageInfoSet and StageRewardSet must already be
    /// loaded, since each stage's reward number is looked up in both.
    /// </summary>
    public void LoadArea() {
        AreaSets.Clear();
        AreaStageInfoSets.Clear();
        string text = GameResourceManager.Instance.LoadXML("areadata", "xml");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        XmlNodeList areaSetList = doc.GetElementsByTagName ("areaSet");
        // Stage numbers run on across areas in document order, starting at 1.
        int stageNo = 1;
        foreach (XmlNode node in areaSetList) {
            int id = int.Parse((node.Attributes["id"] as XmlNode).InnerText);
            var set = new Area();
            set.id = id;
            XmlNodeList child = node.ChildNodes;
            foreach(XmlNode subNode in child) {
                if(subNode.Name == "bgID") {
                    set.bgID = subNode.InnerText;
                } else if(subNode.Name == "bgmID") {
                    set.bgmID = int.Parse(subNode.InnerText);
                } else if(subNode.Name == "stage") {
                    AreaStageInfo info = new AreaStageInfo();
                    info.StageNo = stageNo++;
                    XmlNodeList subChild = subNode.ChildNodes;
                    foreach(XmlNode subChildNode in subChild) {
                        // The same number keys both dictionaries; if either lacks it, the indexer
                        // throws KeyNotFoundException.
                        if(subChildNode.Name == "reward") {
                            info.info = StageInfoSet[int.Parse(subChildNode.InnerText)];
                            info.reward = StageRewardSet[int.Parse(subChildNode.InnerText)];
                        } else if(subChildNode.Name == "set") {
                            info.set = subChildNode.InnerText;
                        }
                    }
                    set.stageList.Add(info);
                    // Stage numbers are unique by construction, so this Add cannot meet a
                    // duplicate key.
                    AreaStageInfoSets.Add(info.StageNo, info);
                }
            }
            AreaSets.Add(set.id, set);
        }
    }

}
