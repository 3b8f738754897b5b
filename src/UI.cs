/*
 * Draws a movable IMGUI window over the game for looking up actors and laying out their family
 * trees. Ctrl plus a configured key opens and closes it. Load creates the single UI object. OnGUI
 * builds the styles once, then WindowFunction draws the controls, the numbered log and the tree
 * rows. A query picks a root actor; Tree stores its strictly filtered reach set in FamilyMap, and
 * TreeId fills TreeList with one row per generation along 310 social links. The global query
 * groups every actor into reach sets in FamilyList and lists the roots of those holding the id.
 * While open, a Harmony prefix and an overlay canvas keep the cursor free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TaiWuFamily

{
    public class UI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. The Harmony patch reads it through Instance, so it stays null until Load
        /// has created the component.
        /// </summary>
        private static UI mInstance = null;
        public static UI Instance { get { return mInstance; } }
        public bool Opened { get { return mOpened; } }

        /// <summary>
        /// Shared styles built by PrepareGUI on the first OnGUI call; they stay null until then.
        /// </summary>
        public static GUIStyle window = null;
        public static GUIStyle h1 = null;
        public static GUIStyle h2 = null;
        public static GUIStyle bold = null;
        private static GUIStyle settings = null;
        private static GUIStyle status = null;
        private static GUIStyle www = null;
        private static GUIStyle updates = null;
        /// <summary>
        /// Read once when the component is constructed, so a later change of resolution does not
        /// resize the window.
        /// </summary>
        private float windowWidth = Screen.width - 20;
        /// <summary>
        /// Sized to the screen when the class is first initialised. Load fills it with black at
        /// 0.75 alpha, and OnGUI sets it as the window background.
        /// </summary>
        private static Texture2D tx = new Texture2D(Screen.width, Screen.height);
        /// <summary>
        /// While the window is open, every game write to Screen.lockCursor is caught. The requested
        /// value is kept in GameCursorLocked for ToggleWindow to restore on close, and the cursor
        /// is forced visible and unlocked. Returning false skips the original setter. When the
        /// window is closed or Instance is null, returning true lets the write through.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(UnityEngine.Screen), "lockCursor", HarmonyLib.MethodType.Setter)]
        private static class Screen_lockCursor_Patch
        {
            static bool Prefix(bool value)
            {
                if (Instance != null && Instance.Opened)
                {
                    Instance.GameCursorLocked = value;
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;

                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Fills every pixel of tx with the translucent colour and uploads it with Apply. It then
        /// creates a GameObject carrying this component, so Awake registers it. If creating the
        /// object throws, it logs the exception and returns false; the texture is filled either
        /// way.
        /// </summary>
        internal static bool Load()
        {
            var backgroundColor = new Color(0, 0, 0, 0.75f);
            var col = new Color[tx.width * tx.height];

            for (int i = 0; i < col.Length; i++)
                col[i] = backgroundColor;

            tx.SetPixels(col);
            tx.Apply();
            try
            {
                new GameObject(typeof(UI).FullName, typeof(UI));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return false;
        }
        /// <summary>
        /// Registers this component as the instance and keeps it across scene loads; a second UI
        /// component would overwrite mInstance.
        /// </summary>
        private void Awake()
        {
            mInstance = this;
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Places the window at (10,10) before the first OnGUI draws it.
        /// </summary>
        private void Start()
        {
            CalculateWindowPos();
        }

        private void Update()
        {
            if (mOpened)
            {
                mLogTimer += Time.unscaledDeltaTime;
            }
            // Fires on the frame the configured key is released while either Control is held, so
            // holding the key down toggles only once.
            if ((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) && Input.GetKeyUp(Main.settings.key))
            {
                ToggleWindow();
            }
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Set on the first OnGUI so that PrepareGUI runs only once.
        /// </summary>
        bool mInit;
        bool mOpened;
        /// <summary>
        /// Starts with height 0 so GUILayout sizes it; the rect returned each frame is stored so
        /// that drags persist.
        /// </summary>
        Rect mWindowRect;
        private int mIndex = 0;
        private float mLogTimer;
        public static KeyCode key;

        private Vector2 scrollPosition;
        private Vector2 scrollPosition2;
        private Vector2 scrollPosition3;
        /// <summary>
        /// When true, tree walks follow every 310 entry; when false, only entries for which
        /// isChildren holds. Bound to the 包含义子 toggle.
        /// </summary>
        private bool withAll = true;
        /// <summary>
        /// Bound to the ID field; text that does not parse sets it to 0.
        /// </summary>
        private int actorId = 0;
        /// <summary>
        /// 0, 1 or 2, indexing FamilyModeTxt; 1 and 2 root a query at the actor's father or mother.
        /// </summary>
        private int FamilyMode = 0;
        private string searchName="";
        private string[] FamilyModeTxt = { "默认", "父系", "母系" };
        /// <summary>
        /// Nine rich-text colour openings, each closed by a separate &lt;/color&gt;. ActorInfo
        /// picks entry lv-1 for ranks 1 to 9 and entry 8 otherwise; entries 0, 1, 2, 5 and 6 also
        /// serve as fixed marks.
        /// </summary>
        private List<string> LvColor = new List<string>()
        {
            {"<color=#E4504DFF>" },
            {"<color=#F28234FF>" },
            {"<color=#E3C66DFF>" },
            {"<color=#AE5AC8FF>" },
            {"<color=#63CED0FF>" },
            {"<color=#8FBAE7FF>" },
            {"<color=#6DB75FFF>" },
            {"<color=#FBFBFBFF>" },
            {"<color=#8E8E8EFF>" },
        };
        private GUIStyle featureStyle = null;

        /// <summary>
        /// One cell of a tree row. An id of -1 marks filler that shows str. fchild draws a bar
        /// above, repeated marks an actor already drawn, and blood holds the root's parents for
        /// colouring.
        /// </summary>
        public class TreeCell
        {
            public string str = "";
            public int id = -1;
            public bool fchild = false;
            public Blood blood = null;
            public bool repeated = false;
            /// <summary>
            /// True for a root cell that has no parent, and otherwise when isChildren(parent, id)
            /// holds; ActorInfo bolds these names and shrinks the rest.
            /// </summary>
            public bool child = false;
            public bool offspring = false;
        }
        /// <summary>
        /// One row per generation below the root. Filler cells pad each row so every actor sits in
        /// its column, and WindowFunction draws every row as two GUI lines.
        /// </summary>
        public List<List<TreeCell>> TreeList = new List<List<TreeCell>>();
        /// <summary>
        /// Actors TreeId has already expanded in the current tree. Membership marks later cells as
        /// repeated and stops recursion.
        /// </summary>
        public List<int> checkedList = new List<int>();
        /// <summary>
        /// Scratch visited list for TreeArrayId. TreeArray copies it before returning, because the
        /// next top-level call clears it.
        /// </summary>
        public List<int> checkedListArray = new List<int>();
        public List<string> LoggerTxt = new List<string>();
        /// <summary>
        /// Filled by UpdataFamilyList: each key is a group's root and each value its reach set,
        /// root first. ClearData leaves it alone; only the refresh button empties it.
        /// </summary>
        public Dictionary<int, List<int>> FamilyList = new Dictionary<int, List<int>>();
        /// <summary>
        /// Roots of the FamilyList groups that contain the queried id; WindowFunction draws one
        /// button per root.
        /// </summary>
        public List<int> FilterFamily = new List<int>();
        /// <summary>
        /// Reach set of the current tree's root following only isChildren links; ActorInfo colours
        /// the names it contains.
        /// </summary>
        public List<int> FamilyMap = new List<int>();
        /// <summary>
        /// Both fields default to -1; GetBlood fills them from life data 601 and 602.
        /// </summary>
        public class Blood
        {
            public int father = -1;
            public int mother = -1;
        }

        /// <summary>
        /// Builds the shared styles. bold copies GUI.skin.label, which Unity allows only inside
        /// OnGUI, so this runs from the first OnGUI call rather than from Awake.
        /// </summary>
        private void PrepareGUI()
        {
            window = new GUIStyle
            {
                name = "umm window",
                padding = RectOffset(5)
            };

            h1 = new GUIStyle
            {
                name = "umm h1",
                normal = new GUIStyleState
                {
                    textColor = Color.white
                },
                fontSize = 16,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                margin = RectOffset(0, 5)
            };

            h2 = new GUIStyle
            {
                name = "umm h2",
                normal = new GUIStyleState
                {
                    textColor = new Color(0.6f, 0.91f, 1f)
                },
                fontSize = 13,
                fontStyle = FontStyle.Bold,
                margin = RectOffset(0, 3)
            };

            bold = new GUIStyle(GUI.skin.label)
            {
                name = "umm bold",
                normal = new GUIStyleState
                {
                    textColor = Color.white
                },
                fontStyle = FontStyle.Bold
            };

            var buttonHeight = 28;

            settings = new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                stretchHeight = true,
                fixedWidth = 24,
                fixedHeight = buttonHeight,
            };

            status = new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                stretchHeight = true,
                fixedWidth = 12,
                fixedHeight = buttonHeight,
            };

            www = new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                stretchHeight = true,
                fixedWidth = 24,
                fixedHeight = buttonHeight,
            };

            updates = new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                stretchHeight = true,
                fixedWidth = 26,
                fixedHeight = buttonHeight,
            };

            featureStyle = new GUIStyle { richText = true };
        }

        private void OnGUI()
        {
            if (!mInit)
            {
                mInit = true;
                PrepareGUI();
            }
            if (mOpened)
            {
                // The colours are saved and restored so the window's white tint does not carry
                // into other IMGUI drawing in the same frame.
                var backgroundColor = GUI.backgroundColor;
                var contentColor = GUI.color;

                GUI.backgroundColor = Color.white;
                GUI.color = Color.white;
                window.normal.background = tx;
                // 977 is the window id. GUILayout.Window returns the moved rect, which is stored
                // back.
                mWindowRect = GUILayout.Window(977, mWindowRect, WindowFunction, ""
                    , window, GUILayout.Height(Screen.height - 200));

                GUI.backgroundColor = backgroundColor;
                GUI.color = contentColor;
            }
        }

        private void CalculateWindowPos()
        {
            mWindowRect = new Rect(10, 10, windowWidth, 0);
        }

        /// <summary>
        /// Draws the whole window on each IMGUI event: the title bar, the query controls, then a
        /// scroll view with the group buttons, the log and the tree. Button handlers run inside
        /// this call and change the lists it draws next.
        /// </summary>
        private void WindowFunction(int windowId)
        {
            // Dragging works only while Left Control is held, so ordinary clicks reach the
            // window's controls.
            if (Input.GetKey(KeyCode.LeftControl))
                GUI.DragWindow(mWindowRect);

            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("太吾家谱");
            // Resets the view and also empties FamilyList, so the next global query regroups every
            // actor.
            if (GUILayout.Button(LvColor[6] + "<size=20>↺</size></color>", GUILayout.Width(50)))
            {
                ClearData(true);
                FamilyList.Clear();
            }
            if (GUILayout.Button(LvColor[0] + "<size=20>×</size></color>", GUILayout.Width(50)))
            {
                ToggleWindow();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("ID:", GUILayout.Width(20));
            // TryParse writes 0 on failure, so an empty or non-numeric field sets actorId to 0,
            // which the field shows on the next frame.
            int.TryParse(GUILayout.TextField(actorId.ToString(), GUILayout.Width(100)), out actorId);
            FamilyMode = GUILayout.SelectionGrid(FamilyMode, FamilyModeTxt, FamilyModeTxt.Length, "toggle", GUILayout.Width(130));
            if (GUILayout.Button("查询家谱", GUILayout.Width(100)))
            {
                // The main actor being a key of actorsDate is taken as the sign that a save is
                // loaded.
                if (DateFile.instance != null && DateFile.instance.actorsDate != null && DateFile.instance.actorsDate.ContainsKey(DateFile.instance.mianActorId))
                {
                    if (DateFile.instance.actorsDate.ContainsKey(actorId))
                    {
                        ClearData(true);
                        var b = GetBlood(actorId);
                        // Mode 1 or 2 makes that parent the root only when the parent id is a key
                        // of actorsDate; otherwise, and in mode 0, the queried actor is the root.
                        if (DateFile.instance.actorsDate.ContainsKey(b.father) && FamilyMode == 1)
                        {
                            LoggerTxt.Add("正在展开父系家谱...");
                            Tree(b.father, withAll);
                        }
                        else if (DateFile.instance.actorsDate.ContainsKey(b.mother) && FamilyMode == 2)
                        {
                            LoggerTxt.Add("正在展开母系家谱...");
                            Tree(b.mother, withAll);
                        }
                        else
                        {
                            LoggerTxt.Add("正在展开家谱...");
                            Tree(actorId, withAll);
                        }
                        LoggerTxt.Add("展开完毕");
                    }
                    else
                    {
                        LoggerTxt.Add("该ID不存在于数据当中");
                    }
                }
                else { LoggerTxt.Add("尚未载入存档"); }
            }
            if (GUILayout.Button("查询全局家谱", GUILayout.Width(100)))
            {
                if (DateFile.instance != null && DateFile.instance.actorsDate != null && DateFile.instance.actorsDate.ContainsKey(DateFile.instance.mianActorId))
                {
                    if (DateFile.instance.actorsDate.ContainsKey(actorId))
                    {
                        ClearData(true);
                        LoggerTxt.Add("正在查找相关家谱...");
                        // The cached groups are searched first. The whole table is regrouped and
                        // searched again only when none of them holds the id, so UpdataFamilyList,
                        // which walks every actor, runs only on a miss.
                        foreach (var v in FamilyList.Values)
                        {
                            if (v.Contains(actorId))
                            {
                                // v[0] is the group's root, which is also its key.
                                FilterFamily.Add(v[0]);
                            }
                        }
                        if (FilterFamily.Count <= 0)
                        {
                            UpdataFamilyList();
                            foreach (var v in FamilyList.Values)
                            {
                                if (v.Contains(actorId))
                                {
                                    FilterFamily.Add(v[0]);
                                }
                            }
                        }
                        LoggerTxt.Add("已找到相关家谱数: " + FilterFamily.Count);
                    }
                    else
                    {
                        LoggerTxt.Add("该ID不存在于数据当中");
                    }
                }
                else { LoggerTxt.Add("尚未载入存档"); }
            }
            if (GUILayout.Button("清空日志", GUILayout.Width(80)))
            {
                LoggerTxt.Clear();
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("姓名:", GUILayout.Width(35));
            searchName = GUILayout.TextField(searchName, GUILayout.Width(100));
            if (GUILayout.Button("寻找人物", GUILayout.Width(80)))
            {
                if (DateFile.instance != null && DateFile.instance.actorsDate != null && DateFile.instance.actorsDate.ContainsKey(DateFile.instance.mianActorId))
                {
                    // Each match is logged through ShowActorInfo, one entry per actor.
                    var actorIdList = GetActorsByName(searchName);
                    LoggerTxt.Add("找到符合资格人数: " + actorIdList.Count);
                    foreach (var v in actorIdList)
                    {
                        ShowActorInfo(new TreeCell { id = v });
                    }
                }
                else { LoggerTxt.Add("尚未载入存档"); }
            }
            withAll = GUILayout.Toggle(withAll, "包含义子", GUILayout.Width(80));
            GUILayout.EndHorizontal();

            var style = new GUIStyle(GUI.skin.label);
            style.alignment = TextAnchor.MiddleCenter;

            scrollPosition3 = GUILayout.BeginScrollView(scrollPosition3, GUILayout.Width(Screen.width * .98f), GUILayout.Height(Screen.height * .85f));
            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal();
            // ClearData(false) keeps these buttons while the chosen group's tree replaces the
            // current one.
            foreach (var c in FilterFamily)
            {
                string name = DateFile.instance.GetActorName(c, false, true);
                if (GUILayout.Button(name + "谱", GUILayout.Width(90)))
                {
                    ClearData(false);
                    LoggerTxt.Add("正在展开:" + name + "谱 ...");
                    Tree(c, withAll);
                    LoggerTxt.Add("展开完毕");
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginVertical();
            for (int i = 0; i < LoggerTxt.Count; i++)
            {
                GUILayout.Label((i + 1).ToString() + " : " + LoggerTxt[i], GUILayout.Width(Screen.width * .75f));
            }
            GUILayout.EndHorizontal();
            // The first line puts ┃ above cells that start a run of siblings; the second draws the
            // cells. All cells are 100 wide, so columns line up across rows.
            foreach (var p in TreeList)
            {
                GUILayout.BeginHorizontal();
                foreach (var c in p)
                {
                    GUILayout.Label(c.fchild ? "┃" : " ", style, GUILayout.Width(100));
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                foreach (var c in p)
                {
                    // Cells with an id above 0 become buttons that log the actor's details; filler
                    // cells, whose id is -1, show their text.
                    if (c.id > 0)
                    {
                        if (GUILayout.Button(ActorInfo(c), GUILayout.Width(100), GUILayout.Height(25)))
                        {
                            ShowActorInfo(c);
                        }
                    }
                    else
                    {
                        GUILayout.Label(c.str, style, GUILayout.Width(100), GUILayout.Height(25));
                    }
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
            GUILayout.EndScrollView();

        }

        /// <summary>
        /// Empties the tree, both visited lists, the log and FamilyMap. FilterFamily is kept when
        /// the argument is false, so the group buttons stay.
        /// </summary>
        public void ClearData(bool clearFilterFamily = true)
        {
            TreeList.Clear();
            checkedList.Clear();
            checkedListArray.Clear();
            LoggerTxt.Clear();
            FamilyMap.Clear();
            if (clearFilterFamily)
            {
                FilterFamily.Clear();
            }
        }
        /// <summary>
        /// 判断是否为太吾村民
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool isTaiwu(int id)
        {
            // Fields 19 and 20 of the actor are compared with the main actor's; both strings must
            // match.
            var w = DateFile.instance.GetActorDate(DateFile.instance.mianActorId, 19);
            var h = DateFile.instance.GetActorDate(DateFile.instance.mianActorId, 20);
            return DateFile.instance.GetActorDate(id, 20) == h && DateFile.instance.GetActorDate(id, 19) == w;
        }
        /// <summary>
        /// 判断是否义子
        /// </summary>
        /// <param name="parentId">父母ID</param>
        /// <param name="childId">子女ID</param>
        /// <returns></returns>
        public static bool isChildren(int parentId, int childId)
        {
            // TreeArrayId and TreeId use this to filter 310 links when withAll is false.
            return DateFile.instance.GetActorSocial(childId, 303, true).Contains(parentId);
        }
        public static Blood GetBlood(int id)
        {
            return new Blood { father = DateFile.instance.GetLifeDate(id, 601), mother = DateFile.instance.GetLifeDate(id, 602) };
        }
        public static List<int> GetActorsByName(string name)
        {
            var l = new List<int>();
            // An empty name returns an empty list rather than every actor, since every string
            // contains the empty string.
            if (name.Length > 0)
            {
                foreach (var k in DateFile.instance.actorsDate.Keys)
                {
                    // A plain substring match on any of the three name forms selects the actor.
                    var b = DateFile.instance.GetActorName(k, false, true).Contains(name) || DateFile.instance.GetActorName(k, false, false).Contains(name) || DateFile.instance.GetActorName(k, true, false).Contains(name);
                    if (b)
                    {
                        l.Add(k);
                    }
                }
            }
            return l;
        }
        public static bool checkBlood(int id, Blood blood)
        {
            // True when the actor has the same father or the same mother as blood; a null blood
            // gives false. ActorInfo passes the root's parents, so actors sharing a parent with
            // the root are marked.
            return (blood != null && (blood.father == DateFile.instance.GetLifeDate(id, 601) || blood.mother == DateFile.instance.GetLifeDate(id, 602)));
        }

        /// <summary>
        /// Builds the rich-text label for a tree cell. Example: take a non-repeated cell with rank
        /// field -3, isTaiwu true, the root's father and gender value 2. The label is an LvColor[2]
        /// ▲, the name in LvColor[2], then an LvColor[1] ♀.
        /// </summary>
        public string ActorInfo(TreeCell e)
        {
            //名字颜色检测
            var f = checkBlood(e.id, e.blood);
            //太吾村与外部检测
            var m = isTaiwu(e.id);
            //是否认亲检测
            var c = FamilyMap.Contains(e.id);
            var gender = int.Parse(DateFile.instance.GetActorDate(e.id, 14));
            var str = DateFile.instance.GetActorName(e.id, false, true);
            var lv = Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(e.id, 20)));
            // Size or bold goes innermost, then at most one colour: the FamilyMap colour applies
            // only when the blood test failed.
            str = e.child ? "<b>" + str + "</b>" : "<size=10>" + str + "</size>";
            str = f ? LvColor[2] + str + "</color>" : str;
            str = ((!f) && c) ? LvColor[6] + str + "</color>" : str;
            if (!e.repeated)
            {
                // Ranks outside 1 to 9, including 0, fall to LvColor[8].
                var strLv = (lv >= 1 && lv <= 9 ? LvColor[lv - 1] : LvColor[8]) + (m ? "▲" : "■") + "</color>";
                var strGen = "<b>" + (gender > 1 ? LvColor[1] + "♀" : LvColor[5] + "♂") + "</color></b>";
                str = strLv + " " + str + " " + strGen;
            }
            else
            {
                // Repeated cells skip the rank and gender marks and get an LvColor[0] ✕ instead.
                str = LvColor[0] + "✕</color> " + str;
            }
            return str;
        }
        /// <summary>
        /// Appends one multi-line log entry: id, name, age, group, title and place, then the blood
        /// parents and any non-empty 303, 304 and 309 lists. Actor fields are read with int.Parse,
        /// so a non-numeric value throws.
        /// </summary>
        public void ShowActorInfo(TreeCell e)
        {
            var strName = DateFile.instance.GetActorName(e.id, false, true);
            var strNameN = DateFile.instance.GetActorName(e.id, false ,false);
            // The second name form is added in parentheses only when it differs from the first.
            strName += (strName == strNameN) ? "" : "(" + strNameN + ")";
            var fSocial = "";
            var mSocial = "";
            var mateSocial = "";
            var old = int.Parse(DateFile.instance.GetActorDate(e.id, 11));
            // Field 26 equal to 0 counts as living; it chooses the age label and the place prefix.
            var isLive = int.Parse(DateFile.instance.GetActorDate(e.id, 26)) == 0;
            var gangGroupId = int.Parse(DateFile.instance.GetActorDate(e.id, 19));
            var gangClass = int.Parse(DateFile.instance.GetActorDate(e.id, 20));
            var genderGangId = DateFile.instance.GetGangValueId(gangGroupId, gangClass);
            // gradeId is 1001 when the class is non-negative; otherwise field 14 is added.
            // Example: class -2 with field 14 equal to 2 gives 1003.
            var gradeId = gangClass >= 0 ? 1001 : 1001 + int.Parse(DateFile.instance.GetActorDate(e.id, 14));
            var gangName = DateFile.instance.GetGangDate(gangGroupId, 0);
            var gangLvName = DateFile.instance.presetGangGroupDateValue[genderGangId][gradeId];
            var actorPos = new List<int>(DateFile.instance.GetActorAtPlace(e.id));
            // The '|'-split entry 0 is used for the living and entry 2 for the dead, so the string
            // needs at least three entries.
            var posTxt = string.Format("{0}{1}-{2}{3}", DateFile.instance.massageDate[8010][3].Split('|')[isLive ? 0 : 2],
                            DateFile.instance.partWorldMapDate[actorPos[0]][0], DateFile.instance.GetNewMapDate(actorPos[0], actorPos[1], 98),
                            DateFile.instance.GetNewMapDate(actorPos[0], actorPos[1], 0)
                            );

            List<int> fSocialIdList = DateFile.instance.GetActorSocial(e.id, 303, true);
            List<int> mSocialIdList = DateFile.instance.GetActorSocial(e.id, 304, true);
            List<int> mateSocialIdList = DateFile.instance.GetActorSocial(e.id, 309, true);
            // Each list is joined as name(id), with " , " between entries and a single space after
            // the last.
            for (int i = 0; i < fSocialIdList.Count; i++)
            {
                fSocial += DateFile.instance.GetActorName(fSocialIdList[i], false) + "(" + fSocialIdList[i].ToString() + ")" + (i + 1 >= fSocialIdList.Count ? " " : " , ");
            }
            for (int i = 0; i < mSocialIdList.Count; i++)
            {
                mSocial += DateFile.instance.GetActorName(mSocialIdList[i], false) + "(" + mSocialIdList[i].ToString() + ")" + (i + 1 >= mSocialIdList.Count ? " " : " , ");
            }
            for (int i = 0; i < mateSocialIdList.Count; i++)
            {
                mateSocial += DateFile.instance.GetActorName(mateSocialIdList[i], false) + "(" + mateSocialIdList[i].ToString() + ")" + (i + 1 >= mateSocialIdList.Count ? " " : " , ");
            }

            var lifeFadID = GetBlood(e.id).father;
            var lifeMotID = GetBlood(e.id).mother;
            var lifeFad = DateFile.instance.GetActorName(lifeFadID, false) + "(" + lifeFadID.ToString() + ") , " + DateFile.instance.GetActorName(lifeMotID, false) + "(" + lifeMotID.ToString() + ") ";
            var str = "ID: " + e.id + "  姓名: " + strName + "  "+(isLive ? "年龄: " : "享年: ")+ old.ToString() + "  从属: " + gangName + "  身份: " + gangLvName + "    " + posTxt + "\n";
            str += "血缘: " + lifeFad;
            // An empty list adds no line.
            str = fSocial.Length > 0 ? str + "\n亲父母: " + fSocial : str;
            str = mSocial.Length > 0 ? str + "\n义父母: " + mSocial : str;
            str = mateSocial.Length > 0 ? str + "\n配偶: " + mateSocial : str;
            LoggerTxt.Add(str);
        }

        /// <summary>
        /// Groups the actors. Each pass takes the first pending id and collects everything
        /// reachable from it along 310 links. It removes those ids from the pending list and drops
        /// any group keyed by one of them. Example: 5 is grouped first as {5, 7}. If 2 later
        /// reaches 5, the group keyed 5 is removed and {2, 5, 7} is stored under 2.
        /// </summary>
        public void UpdataFamilyList()
        {
            var db = new List<int>(DateFile.instance.actorsDate.Keys);
            while (db.Count > 0)
            {
                var id = db[0];
                // ls[0] is always id, because TreeArrayId clears the scratch list and adds id
                // before anything else.
                var ls = TreeArray(id);
                foreach (var v in ls)
                {
                    db.Remove(v);
                    if (FamilyList.ContainsKey(v))
                    {
                        FamilyList.Remove(v);
                    }
                }
                var tag = false;
                foreach (var v in FamilyList.Values)
                {
                    if (v.Contains(ls[0]))
                    {
                        tag = true;
                        break;
                    }
                }
                // The new set is stored under its root unless an existing group already lists that
                // root.
                if (!tag)
                {
                    FamilyList.Add(ls[0], ls);
                }
            }
        }

        /// <summary>
        /// Returns a copy, so later calls, which reuse checkedListArray, cannot change the result.
        /// </summary>
        public List<int> TreeArray(int id, bool withAll = true)
        {
            TreeArrayId(id, withAll);
            return new List<int>(checkedListArray);
        }
        /// <summary>
        /// Depth-first walk along 310 links that records each actor once in checkedListArray, in
        /// visit order. Only the top call passes clear as true. The contains checks stop cycles.
        /// When withAll is false, a link is followed only if isChildren(id, v) holds.
        /// </summary>
        public void TreeArrayId(int id, bool withAll = true, bool clear = true)
        {
            if (clear)
            {
                checkedListArray.Clear();
            }
            if (!checkedListArray.Contains(id))
            {
                checkedListArray.Add(id);
                var socialIdList = DateFile.instance.GetActorSocial(id, 310, true);
                foreach (var v in socialIdList)
                {
                    if (!checkedListArray.Contains(v) && (withAll || isChildren(id, v)))
                    {
                        TreeArrayId(v, withAll, false);
                    }
                }
            }
        }
        /// <summary>
        /// 家谱展开
        /// </summary>
        /// <param name="id"></param>
        /// <param name="withAll"></param>
        public void Tree(int id, bool withAll)
        {
            // FamilyMap always uses the strict filter, whatever withAll says, so only actors
            // reached through isChildren links get its colour.
            FamilyMap = TreeArray(id, false);
            // The root's own parents are passed down as blood to every cell.
            TreeId(id, 0, 0, false, false, GetBlood(id), -1, withAll);
        }
        /// <summary>
        /// Places id in row y at column x or further right, then recurses into its children on row
        /// y+1. The row is first padded to the widest last index among the rows this subtree will
        /// fill, so the subtree never overlaps cells drawn earlier. Padding is ━ for a brother, so
        /// the connector runs on. Example: the first child lands at x with fchild set; a later one
        /// gets a ━ cell at the padded column and sits just after it.
        /// </summary>
        public void TreeId(int id, int x, int y, bool fchild, bool brother, Blood blood, int parent = -1, bool withAll = true)
        {
            if (TreeList.Count <= y)
            {
                TreeList.Add(new List<TreeCell>());
            }
            var deep = checkDeep(id);
            var dy = Mathf.Max(GetDeepXMax(y, deep), x);
            for (var i = TreeList[y].Count; i < dy; i++)
            {
                TreeList[y].Add(new TreeCell { str = brother ? "━━━━━━━━━━━━" : " " });
            }
            if (brother)
            {
                TreeList[y].Add(new TreeCell { str = "━━━━━━━━━━━━" });
            }
            // An actor met a second time is still drawn, marked repeated, but never expanded again.
            // This ends the recursion on repeated or cyclic links.
            TreeList[y].Add(new TreeCell { id = id, fchild = fchild, blood = blood, repeated = checkedList.Contains(id), child = parent>0 ? isChildren(parent,id) : true});
            // Recomputed after the append so that children start no further left than the parent's
            // own column.
            dy = Mathf.Max(GetDeepXMax(y, deep), x);
            if (!checkedList.Contains(id))
            {
                checkedList.Add(id);
                var socialIdList = DateFile.instance.GetActorSocial(id, 310, true);
                var index = 0;
                foreach (var v in socialIdList)
                {
                    if (withAll || isChildren(id, v))
                    {
                        // index counts only the children that are followed, so the first one sets
                        // fchild and the rest are drawn as brothers.
                        TreeId(v, dy + index, y + 1, index == 0, index > 0, blood, id, withAll);
                        index++;
                    }
                }
            }
        }
        /// <summary>
        /// 返回多行中最大数
        /// </summary>
        /// <param name="y">起始Y索引</param>
        /// <param name="deep">检查深度</param>
        /// <returns></returns>
        public int GetDeepXMax(int y, int deep)
        {
            // Scans the existing rows from y to y+deep. A deep of 0 or less skips the scan and
            // returns 0, so a leaf is placed at its given x. Count-1 is a row's last index, or -1
            // for an empty row.
            var max = 0;
            for (var i = y; i < TreeList.Count && i <= deep + y && deep > 0; i++)
            {
                max = Mathf.Max(TreeList[i].Count - 1, max);
            }
            return max;
        }
        /// <summary>
        /// 检查同胞层级数
        /// </summary>
        /// <param name="id">人物ID</param>
        /// <returns></returns>
        public  int checkDeep(int id)
        {
            var socialIdList = DateFile.instance.GetActorSocial(id, 310, true);
            // Follows only the first 310 entry at each level. Example: A→B→C, with C having none,
            // gives 2.
            return (socialIdList.Count > 0 ? (checkDeep(socialIdList[0])+1) : 0);
        }

        /// <summary>
        /// Whether the game had the cursor locked or hidden. Set on open and by the lockCursor
        /// patch, and read on close.
        /// </summary>
        internal bool GameCursorLocked { get; set; }

        public void ToggleWindow()
        {
            ToggleWindow(!mOpened);
        }

        /// <summary>
        /// On open, records whether the game's cursor was locked or hidden and frees it; on close,
        /// locks and hides it again only if so. The overlay canvas is created or destroyed at the
        /// same step.
        /// </summary>
        public void ToggleWindow(bool open)
        {
            mOpened = open;
            BlockGameUI(open);
            if (open)
            {
                GameCursorLocked = Cursor.lockState == CursorLockMode.Locked || !Cursor.visible;
                if (GameCursorLocked)
                {
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
            }
            else
            {
                if (GameCursorLocked)
                {
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }

        private GameObject mCanvas = null;

        /// <summary>
        /// Opening creates a screen-space overlay canvas with a GraphicRaycaster at sorting order
        /// 32767 and an Image child, kept across scene loads; closing destroys the canvas held in
        /// mCanvas.
        /// </summary>
        private void BlockGameUI(bool value)
        {
            if (value)
            {
                mCanvas = new GameObject("", typeof(Canvas), typeof(GraphicRaycaster));
                mCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                mCanvas.GetComponent<Canvas>().sortingOrder = 32767;
                DontDestroyOnLoad(mCanvas);

                var ui = new GameObject("", typeof(Image));
                ui.transform.SetParent(mCanvas.transform);
                ui.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                ui.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                ui.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                ui.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            }
            else
            {
                Destroy(mCanvas);
            }
        }

        /// <summary>
        /// RectOffset(v) pads every side by v; RectOffset(x, y) sets left and right to x and top
        /// and bottom to y.
        /// </summary>
        private static RectOffset RectOffset(int value) => new RectOffset(value, value, value, value);
        private static RectOffset RectOffset(int x, int y) => new RectOffset(x, x, y, y);
    }
}
