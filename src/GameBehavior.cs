/*
 * Runs a dice-rolling scene: Awake builds one physics stone per entry from GameStatus, scatters
 * and spins each one, and starts the first roll. Touch callbacks from TouchHelper let the player
 * drag a stone, tap it to toggle its lock, or tap empty space to re-roll the unlocked stones;
 * tilting the device hard or holding Space also re-rolls. Update waits until every stone reports
 * stopped and then one more second, sums the values once and records the line in the Logging
 * history. OnGUI draws exactly one of three screens per frame: the pause menu, the history list,
 * or the main HUD. The flags isRolling, Pause, statShow and RemoveStoneActive are shared by input,
 * Update and OnGUI, and they decide which actions are allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBehavior : MonoBehaviour
{
    public GUISkin skin;
    private List<DiceScript> stones;
    /// <summary>
    /// NotChecked lets Awake start the availability probe only while the static field holds no
    /// earlier result, so later scene loads reuse it.
    /// </summary>
    private enum OtherGamesAvailEnum
    {
        NotChecked,
        Available,
        NotAvailable
    }
    private GameObject cellTable;
    /// <summary>
    /// isRolling lasts from a roll until the stones settle; needToCalc makes CalcResult run once
    /// per roll; RemoveStoneActive shows a delete button over each stone.
    /// </summary>
    private bool isRolling, needToCalc, RemoveStoneActive;
    private int result;

    /// <summary>
    /// Deadline on Time.timeSinceLevelLoad, set one second after all stones first report stopped;
    /// isWait marks that the deadline is already set.
    /// </summary>
    private float waitTime;
    private bool isWait;
    private bool statShow;

    private AudioClip clickSound;

    private Texture2D lockIcon, dot;

    /// <summary>
    /// PlayerPrefs is written only when the value changes, so OnGUI can assign this every frame
    /// without saving every frame.
    /// </summary>
    public static bool Sound
    {
        get
        {
            return snd;
        }
        set
        {
            if (snd != value)
            {
                PlayerPrefs.SetInt("sound", value ? 1 : 0);
                PlayerPrefs.Save();
            }
            snd = value;
        }
    }
    /// <summary>
    /// Ten percent of the screen height, e.g. 108 px at 1080; this sizes the HUD buttons and keeps
    /// their strips out of tap-to-roll.
    /// </summary>
    private float buttonSize
    {
        get
        {
            return Screen.height * 0.1f;
        }
    }

    private static bool snd;

    /// <summary>
    /// Static, so the banner is created once per process; later scene loads only show it again.
    /// </summary>
    private static bool IsBannersActivated = false;

    private float bannerHeight;

    private static OtherGamesAvailEnum otherGamesAvail = OtherGamesAvailEnum.NotChecked;

    public static bool IsOtherGamesAvailable { get { return otherGamesAvail == OtherGamesAvailEnum.Available; } }

    private bool pause;
    /// <summary>
    /// A timeScale of 0 freezes physics and scaled time while paused; OnDestroy clears it so the
    /// next scene is not frozen.
    /// </summary>
    private bool Pause
    {
        get
        {
            return pause;
        }
        set
        {
            if (value)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
            pause = value;
        }
    }
    private AudioListener listener;

    private GameObject wallpaperPlane;

    /// <summary>
    /// Coroutine that requests the GameBrowser XML; any load error counts as not available, and the
    /// result is kept in the static field.
    /// </summary>
    private IEnumerator CheckXmlExist()
    {
        using (WWW loader = new WWW(GameBrowser.XmlPath))
        {
            yield return loader;
            if (loader.error == null)
            {
                otherGamesAvail = OtherGamesAvailEnum.Available;
            }
            else
            {
                otherGamesAvail = OtherGamesAvailEnum.NotAvailable;
            }
        }
    }


    private void Awake()
    {
        lockIcon = Resources.Load("Textures/icon/lock") as Texture2D;
        dot = Resources.Load("Textures/icon/stat_dot") as Texture2D;
        clickSound = Resources.Load("click") as AudioClip;
        // Defaults to on when no preference is stored.
        Sound = PlayerPrefs.GetInt("sound", 1) == 1;
        GameObject parent = GameObject.Find("cubes");
        wallpaperPlane = GameObject.Find("plane");
        stones = new List<DiceScript>();
        // Each stone goes on layer 9, so the raycast in OnTouchDown hits only stones; ContinueRoll
        // is still false here, so HitStone moves it to a random local point before spinning it.
        foreach (StoneClass sclass in GameStatus.Instance.GetAllStones())
        {
            GameObject stone = sclass.Instantiate();
            stone.transform.parent = parent.transform;
            stone.transform.localScale = Vector3.one;
            stone.transform.forward = UnityEngine.Random.onUnitSphere.normalized;
            stone.layer = 9;
            DiceScript script = stone.GetComponent<DiceScript>();
            stones.Add(script);
            HitStone(script);
        }
        isRolling = true;
        needToCalc = true;
        if (otherGamesAvail == OtherGamesAvailEnum.NotChecked)
        {
            // Without a network no request is made, and since the state is no longer NotChecked,
            // later loads skip the check.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                otherGamesAvail = OtherGamesAvailEnum.NotAvailable;
            }
            else
            {
                StartCoroutine(CheckXmlExist());
            }
        }
    }

    void Start()
    {
        TouchHelper.Instance.OnDragEvent += OnTouchDrag;
        TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
        TouchHelper.Instance.OnTouchUpEvent += OnTouchUp;

        TouchHelper.Instance.Fading = 2;
        cellTable = GameObject.Find("PlaneTable");
        
        wallpaperPlane.renderer.material = Preload.Instance.Wallpapers[Preload.Instance.CurrentWallpaper];
        if (IsMobile)
        {
            if (!IsBannersActivated)
            {
                AdvertisementHandler.Instantiate("YOUR_AD_PUBLISHER_ID", AdvertisementHandler.AdvSize.BANNER,
                    AdvertisementHandler.AdvOrientation.HORIZONTAL,
                    AdvertisementHandler.Position.BOTTOM,
                    AdvertisementHandler.Position.CENTER_HORIZONTAL, false,
                    AdvertisementHandler.AnimationInType.FADE_IN,
                    AdvertisementHandler.AnimationOutType.FADE_OUT, AdvertisementHandler.LevelOfDebug.LOW);
                AdvertisementHandler.EnableAds();
                IsBannersActivated = true;
            }
            else
            {
                AdvertisementHandler.ShowAds();
            }
        }
    }

    private void OnDestroy()
    {
        if (IsMobile)
        {
            AdvertisementHandler.HideAds();
        }
        // Resets timeScale to 1 in case the scene is left while paused.
        Pause = false;
    }

    //Command from touch
    private bool command;
    private Vector2 prewDrag;
    private Vector2 startTouchPos;
    private DiceScript dragStone;
    private float prewDragTime;

    /// <summary>
    /// The start point and command flag are recorded before the early return, so history scrolling
    /// and OnTouchUp still work while input is blocked.
    /// </summary>
    private void OnTouchDown(Vector2 pos, int key)
    {
        prewDrag = pos;
        startTouchPos = pos;
        command = true;

        if (isRolling || Pause || RemoveStoneActive || statShow)
        {
            return;
        }

        RaycastHit hit;
        // Casts from the camera toward a point 25 units deep under the finger, against layer 9
        // only; a hit stone turns kinematic so it follows the drag instead of the physics.
        Vector3 next = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 25f));
        if (Physics.Raycast(Camera.main.transform.position, next - Camera.main.transform.position, out hit, 25f, 1 << 9))
        {
            dragStone = hit.transform.GetComponent<DiceScript>();
            dragStone.rigidbody.isKinematic = true;
        }
    }
    private void OnTouchUp(Vector2 pos, int key)
    {
        if (!command)
        {
            return;
        }
        command = false;
        if (dragStone != null)
        {
            // A release under 10 px from the start counts as a tap and toggles the lock; after a
            // real drag, an unlocked stone becomes dynamic again and drops.
            if (Vector2.Distance(startTouchPos, pos) < 10)
            {
                dragStone.Locked = !dragStone.Locked;
            }
            dragStone.rigidbody.isKinematic = dragStone.Locked;

            dragStone = null;

        }
        else if (
            Vector2.Distance(startTouchPos, pos) < 10 &&
            pos.y < Screen.height - buttonSize &&
            pos.y > buttonSize + bannerHeight &&
            isRolling == false &&
            Pause == false &&
            RemoveStoneActive == false)
        {
            Roll();
        }
    }

    private void OnTouchDrag(Vector2 pos, int key)
    {

        if (dragStone != null)
        {
            RaycastHit hit;
            Vector3 nextPos = new Vector3(pos.x, pos.y, 0);
            Ray ray = Camera.main.ScreenPointToRay(nextPos);
            // Layer 8 is the surface the dragged stone slides on; the hit point within 20 units
            // becomes the stone's position.
            if (Physics.Raycast(ray, out hit, 20f, 1 << 8))
            {
                dragStone.rigidbody.MovePosition(hit.point);
            }
        }

        // Vertical drag always accumulates into scroll, which the history view reads as its scroll
        // position.
        var delta = pos.y - prewDrag.y;
        scroll.y += delta;
        prewDrag = pos;
    }

    private Vector2 scroll;

    private bool ContinueRoll;

    private bool disableGUI = false;

    void Update()
    {
        // The table is stretched to the aspect ratio, e.g. 1920x1080 gives an x scale of about
        // 1.78.
        cellTable.transform.localScale = new Vector3((float)Screen.width / (float)Screen.height, 1.5f, 1);
        if (!command)
        {
            // After release, TouchHelper's inertia keeps scrolling the history, scaled by 5.
            scroll.y += TouchHelper.Instance.inertia.y * 5f;
        }

        foreach (var stone in stones)
        {
            if (stone.rigidbody.isKinematic)
            {
                continue;
            }
            // Caps speed at 10 while keeping direction, e.g. a velocity of magnitude 15 is scaled
            // to 10.
            if (stone.rigidbody.velocity.magnitude > 10)
            {
                stone.rigidbody.velocity = stone.rigidbody.velocity.normalized * 10;
            }
        }


        if (isRolling)
        {
            if (stones.All(o => o.stopped == true))
            {
                if (isWait == false)
                {
                    waitTime = Time.timeSinceLevelLoad + 1;
                    isWait = true;
                }
                // The roll ends only after the one-second deadline passes with all stones stopped;
                // Roll clears isWait so each roll gets a fresh deadline.
                if (isWait && waitTime < Time.timeSinceLevelLoad)
                {
                    isRolling = false;
                    if (needToCalc)
                    {
                        CalcResult();
                        needToCalc = false;
                    }
                }
            }
        }


        //Реакция на потряхивание
        Vector3 direction = Vector3.zero;
        direction.x = -Input.acceleration.y;
        direction.z = Input.acceleration.x;

        // Acceleration is mapped onto the horizontal plane; e.g. (0.8, 0.7) gives 0.64 + 0.49 =
        // 1.13 > 1 and rolls. While this holds, ContinueRoll turns true after the first Roll, so
        // later frames push the stones instead of moving them.
        if (direction.sqrMagnitude > 1 || Input.GetKey(KeyCode.Space))
        {
            Roll();
            ContinueRoll = true;
        }
        else
        {
            ContinueRoll = false;
        }

        // Escape closes whichever overlay is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Pause)
            {
                Pause = false;
            }
            if (statShow)
            {
                statShow = false;
            }
            if (RemoveStoneActive)
            {
                RemoveStoneActive = false;
            }
        }
    }
    /// <summary>
    /// Locked stones keep their place and value; resetting the flags makes Update wait for a new
    /// settle and compute a new result.
    /// </summary>
    private void Roll()
    {
        if (stones.Count == 0)
        {
            return;
        }
        foreach (DiceScript stone in stones)
        {
            if (stone.Locked)
            {
                continue;
            }
            HitStone(stone);
        }
        isRolling = true;
        needToCalc = true;
        isWait = false;
    }

    /// <summary>
    /// Sums every stone, locked ones included; values 3, 5 and 6 log "3 + 5 + 6 = 14". With no
    /// stones nothing is logged and result keeps its last value.
    /// </summary>
    private void CalcResult()
    {
        if (stones.Count == 0)
        {
            return;
        }
        result = stones.Sum(o => o.value);
        string line = string.Join(" + ", stones.Select(o => o.value.ToString()).ToArray());
        Logging.Instance.AddLine(line + " = " + result);
    }

    /// <summary>
    /// A continued roll adds a force of magnitude 1 in a random direction; otherwise the stone
    /// moves to a random point on the unit sphere in its parent's space. Both cases add a random
    /// torque of up to 100.
    /// </summary>
    private void HitStone(DiceScript stone)
    {
        if (ContinueRoll)
        {
            stone.rigidbody.AddForce(UnityEngine.Random.onUnitSphere);
        }
        else
        {
            stone.transform.localPosition = UnityEngine.Random.onUnitSphere;
        }
        float power = 100;
        stone.rigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * power);
    }

    private void OnGUI()
    {
        // Set just before a scene load, so nothing more is drawn.
        if (disableGUI)
        {
            return;
        }
        GUI.skin = skin;
        CheckFonts();
        if (IsMobile)
        {
            // The banner is 15.625% of the width, e.g. 200 px at 1280; it is recomputed every
            // frame and also used by OnTouchUp.
            bannerHeight = Screen.width * 0.15625f;
        }
        else
        {
            bannerHeight = 0;
        }
        if (Pause)
        {
            // The panel is half the screen wide and the buttons are 30% of that high, e.g. 640 and
            // 192 at a width of 1280.
            float width = Screen.width * 0.5f;
            float height = width * 0.3f;
            GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, 0, width, Screen.height - bannerHeight));

            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            int currWpp = Preload.Instance.CurrentWallpaper;
            if (GUILayout.Button("<<", GUILayout.Height(height)))
            {
                Preload.Instance.CurrentWallpaper++;
            }
            if (GUILayout.Button(">>", GUILayout.Height(height)))
            {
                Preload.Instance.CurrentWallpaper--;
            }
            // The material is swapped only when a button changed the index.
            if (currWpp != Preload.Instance.CurrentWallpaper)
            {
                wallpaperPlane.renderer.material = Preload.Instance.Wallpapers[Preload.Instance.CurrentWallpaper];
            }
            GUILayout.EndHorizontal();
            // More games stays greyed out until the probe succeeded.
            GUI.enabled = otherGamesAvail == OtherGamesAvailEnum.Available;
            GUILayout.Space(height * 0.5f);
            if (GUILayout.Button("More games", GUILayout.Height(height)))
            {
                disableGUI = true;
                Application.LoadLevel("GameBrowser");
            }
            GUI.enabled = true;
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Back", GUILayout.Height(height)))
            {
                Pause = false;
            }
            GUILayout.EndArea();
            return;
        }
        if (statShow)
        {
            GUIStyle style = new GUIStyle();
            Int32 border = (Int32)(Screen.width * 0.02f);
            style.padding = new RectOffset(border, border, border, border);
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height - bannerHeight), string.Empty, style);
            // Written back so GUI scrolling and touch dragging both move the same value.
            scroll = GUILayout.BeginScrollView(scroll);
            foreach (string[] line in Logging.Instance.GetLines())
            {
                GUILayout.BeginHorizontal();
                // Measured with a very wide limit so the text never wraps, giving one H2 line
                // height; the dot icon gets that size, inset by 30% on each side.
                float size = new GUIStyle("stat.H2").CalcHeight(new GUIContent(line[1]), Screen.width * 1000);
                int offset = Convert.ToInt32(size * 0.3f);
                GUIStyle centerStyle = new GUIStyle("center");
                centerStyle.alignment = TextAnchor.MiddleCenter;
                centerStyle.padding = new RectOffset(offset, offset, offset, offset);
                GUILayout.Label(dot, centerStyle, GUILayout.Width(size), GUILayout.Height(size));
                GUILayout.BeginVertical();
                GUILayout.Label(new GUIContent(line[1]), "stat.H2");
                GUILayout.Label(line[0], "stat_text");
                GUILayout.Space(border * 0.7f);
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();

            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (GUILayout.Button(string.Empty, "back", GUILayout.Height(buttonSize), GUILayout.Width(buttonSize)))
            {
                statShow = false;
            }

            GUILayout.FlexibleSpace();

            if (GUILayout.Button(string.Empty, "x", GUILayout.Height(buttonSize), GUILayout.Width(buttonSize)))
            {
                // Clears the whole persisted history.
                Logging.Instance.Clear();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            return;
        }

        foreach (DiceScript stone in stones.Where(o => o.Locked).ToArray())
        {
            float size = Screen.height * 0.07f;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(stone.transform.position);
            // GUI y runs top-down while WorldToScreenPoint runs bottom-up, hence the flip.
            GUI.Label(new Rect(screenPos.x - size / 2, Screen.height - screenPos.y - size / 2, size, size), lockIcon);
        }

        if (RemoveStoneActive)
        {
            // Iterates over a copy because the list is changed inside the loop; each removed stone
            // also leaves GameStatus and is destroyed.
            foreach (DiceScript stone in stones.ToArray())
            {
                float size = Screen.height * 0.05f;
                Vector3 screenPos = Camera.main.WorldToScreenPoint(stone.transform.position);
                if (GUI.Button(new Rect(screenPos.x - size / 2, Screen.height - screenPos.y - size / 2, size, size), string.Empty, "x"))
                {
                    stones.Remove(stone);
                    GameStatus.Instance.RemoveByScript(stone);
                    Destroy(stone.gameObject);
                    AudioSource.PlayClipAtPoint(clickSound, Vector3.zero, 0.4f);
                }
            }
            // Leaves remove mode once no stones are left.
            if (stones.Count == 0)
            {
                RemoveStoneActive = false;
            }
        }

        GUILayoutOption[] buttonOptions = new GUILayoutOption[] { GUILayout.Width(buttonSize), GUILayout.Height(buttonSize) };
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height - bannerHeight));
        GUILayout.BeginHorizontal();

        if (RemoveStoneActive)
        {
            if (GUILayout.Button(string.Empty, "x", buttonOptions))
            {
                RemoveStoneActive = false;
            }
        }
        else if (GUILayout.Button(string.Empty, "minus", buttonOptions))
        {
            RemoveStoneActive = true;
        }
        GUILayout.FlexibleSpace();
        // The score box is blank while a roll is in progress.
        GUILayout.Box(isRolling ? string.Empty : result.ToString(), "score_box.H2", GUILayout.Width(Screen.width * 0.3f), GUILayout.Height(buttonSize * 0.6f));
        GUILayout.FlexibleSpace();
        // Opens the stone selection scene and hides the ads first.
        if (GUILayout.Button(string.Empty, "plus", buttonOptions))
        {
            disableGUI = true;
            if (IsMobile)
            {
                AdvertisementHandler.HideAds();
            }
            Application.LoadLevel("select");
        }

        GUILayout.EndHorizontal();



        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        Sound = GUILayout.Toggle(Sound, string.Empty, "sound", buttonOptions);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(string.Empty, "pause", buttonOptions))
        {
            Pause = !Pause;
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(string.Empty, "stat", buttonOptions))
        {
            // Opening the history starts at the top.
            scroll = Vector2.zero;
            statShow = true;
        }
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    /// <summary>
    /// The base size is height/30, e.g. 36 at 1080; names containing H2 get 38, H1 get 42 and H0
    /// get 72. H2 is checked first, so it wins when a name contains more than one marker.
    /// </summary>
    public static void CheckFonts()
    {
        int size = Screen.height / 30;
        GUI.skin.label.fontSize = size;
        GUI.skin.box.fontSize = size;
        GUI.skin.button.fontSize = size;

        foreach (var style in GUI.skin.customStyles)
        {
            if (style.name.Contains("H2"))
            {
                style.fontSize = size + 2;
            }
            else if (style.name.Contains("H1"))
            {
                style.fontSize = size + 6;
            }
            else if (style.name.Contains("H0"))
            {
                style.fontSize = size * 2;
            }
            else
            {
                style.fontSize = size;
            }
        }
    }

    private bool IsMobile
    {
        // True on every platform except the Windows editor.
        get { return (Application.platform != RuntimePlatform.WindowsEditor); }
    }
}
