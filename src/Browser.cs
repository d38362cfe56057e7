/*
 * Downloads an XML catalog of games from XmlPath, shows a progress bar, then lists each game as a
 * scrollable IMGUI panel; tapping a panel opens that game's store link for the current platform.
 * Start launches the DownloadXML coroutine and subscribes to TouchHelper events. The coroutine
 * fills infos through ReadXML and ReadGames, sets ready, and then fetches each game's image in
 * turn. OnGUI draws from infos every frame, and each GameInfoClass.Draw records its panel's screen
 * span on repaint so OnTouchUp can map a short tap to a game, while drags and inertia move the
 * shared scroll offset.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System;

public class GameBrowser : MonoBehaviour
{
	public static string XmlPath = "http://www.game-catalog.example/game_browser/game_browser.xml";

	/// <summary>
	/// Holds the raw XML after a download, or the latest error text; it is shown full screen only
	/// while debug is true.
	/// </summary>
	private string error = string.Empty;
	bool ready = false;
	List<GameInfoClass> infos;
	Vector2 scroll;

	/// <summary>
	/// startTouche is the press point used to tell a tap from a drag; prewDrag is the last drag
	/// point, so each drag event adds only its own delta.
	/// </summary>
	Vector2 startTouche;
	Vector2 prewDrag;
	/// <summary>
	/// Download fraction from 0 to 1; set to 1.1 when finished so the bar test in OnGUI fails and
	/// the bar disappears.
	/// </summary>
	float progress = 0f;
	/// <summary>
	/// True while a finger is down, which stops inertia from also moving the list.
	/// </summary>
	bool command = false;
	bool debug = false;
	GUISkin skin;

	void Start()
	{
		StartCoroutine(DownloadXML());
		TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
		TouchHelper.Instance.OnTouchUpEvent += OnTouchUp;
		TouchHelper.Instance.OnDragEvent += OnDrag;
		skin = Resources.Load("BrowserSkin/browserSkin", typeof(GUISkin)) as GUISkin;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("main");
		}
		if (!command)
		{
			// Inertia moves the list only while no touch is held, scaled by 5 each frame.
			scroll.y += TouchHelper.Instance.inertia.y * 5f;
		}
	}


	void OnGUI()
	{
		GUI.skin = skin;
        CheckFonts();

		if (debug)
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), error);

		// Example: with progress 0.5 on an 800-pixel-wide screen, the bar starts at x 200 and is
		// 200 wide, and the label across the full 400-pixel track reads 50%.
		if (progress <= 1)
		{
			Rect progressBar = new Rect(Screen.width / 4, Screen.height - 50, (Screen.width / 2) * (progress), 30);
			GUI.Box(progressBar, string.Empty);

			Rect progressText = new Rect(Screen.width / 4, Screen.height - 50, (Screen.width / 2), 30);
			GUI.Label(progressText, string.Format("{0}%", (progress * 100).ToString("0.#")));
		}

		if (ready)
		{
			// ready is set even when parsing failed, so a null infos here means no games list
			// could be built.
			if (infos == null)
			{
				GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "Wrong xml");
				return;
			}

			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			scroll = GUILayout.BeginScrollView(scroll);
				GUILayout.BeginVertical();
				foreach (var item in infos)
				{
					item.Draw();
				}
				if (GUILayout.Button("Back", GUILayout.Height(Screen.height * 0.1f)))
				{
					Application.LoadLevel("main");
				}
				GUILayout.EndVertical();
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}

	void OnTouchDown(Vector2 pos, int key)
	{
		prewDrag = pos;
		startTouche = pos;
		command = true;
	}

	void OnTouchUp(Vector2 pos, int key)
	{
		command = false;
		// A release within 10 pixels of the press counts as a tap; longer moves were drags and
		// open nothing.
		if (infos != null && Vector2.Distance(startTouche, pos) < 10f)
		{
			foreach (var item in infos)
			{
				// Flips the touch y against the screen height so it can be compared with TopY and
				// BottomY, which are GUI screen points measured from the top.
				float norm = Screen.height - pos.y;
				if (item.TopY < norm && item.BottomY > norm)
				{
					// Off Android and iOS ActualLink is empty, so the tap still ends the search
					// but opens nothing.
					if (item.ActualLink != string.Empty)
					{
						Application.OpenURL(item.ActualLink);
					}
					return;
				}
			}
		}
	}

	void OnDrag(Vector2 pos, int key)
	{
		float offset = pos.y - prewDrag.y;
		scroll.y += offset;
		prewDrag = pos;
	}

	IEnumerator DownloadXML()
	{
		using (WWW loader = new WWW(XmlPath))
		{
			while (!loader.isDone)
			{
				progress = loader.progress;
				yield return null;
			}
			progress = 1.1f;

			// A failed download throws out of the coroutine, so ready is never set and only the
			// debug label can show the error.
			if (loader.error != null)
			{
				error = loader.error;
				throw new System.Exception("WWW download had an error:" + loader.error);
			}

			error = loader.text;
			// Parse errors are logged rather than rethrown so ready still gets set and OnGUI can
			// report "Wrong xml".
			try
			{
				ReadXML(loader.text);
			}
			catch (Exception exception)
			{
				Debug.LogWarning("Error in ReadXML: " + exception.Message);
			}
			ready = true;
			// Images load one after another while the list is already visible; each panel shows
			// its own percentage until its texture arrives, and a failed image leaves that panel
			// in the loading state.
			if (infos != null)
			{
				foreach (var info in infos)
				{
					using (WWW imgLoad = new WWW(info.ImgUrl))
					{
						while (!imgLoad.isDone)
						{
							yield return null;
							info.ImgProgress = imgLoad.progress;
						}
						if (imgLoad.error != null)
						{
							Debug.LogWarning("WWW download img had an error:" + imgLoad.error);
							continue;
						}
						info.Image = imgLoad.texture;
					}
				}
			}
		}
	}

	void ReadXML(string text)
	{
		var doc = new XmlDocument();
		doc.LoadXml(text);
		// A missing root element makes root null, so the loop throws and DownloadXML catches it.
		var root = doc["root"];
		foreach (XmlNode item in root.ChildNodes)
		{
			try
			{
				// Each games element rebuilds infos from scratch, so with several of them only the
				// last one survives.
				if (item.Name == "games")
				{
					ReadGames(item);
				}
			}
			catch (Exception exception)
			{
				Debug.LogWarning("Error in ReadXML: " + exception.Message);
				error = "Error in ReadXML: " + exception.Message;
			}
		}
	}

	void ReadGames(XmlNode gamesNode)
	{
		infos = new List<GameInfoClass>();
		foreach (XmlNode gameNode in gamesNode.ChildNodes)
		{
			try
			{
				// A missing attribute or a non-numeric id throws here, and only that game is
				// skipped.
				int id = int.Parse(gameNode.Attributes["id"].Value);
				string img = gameNode.Attributes["img"].Value;
				string link_android = gameNode.Attributes["link_android"].Value;
				string link_ios = gameNode.Attributes["link_ios"].Value;
				string name = gameNode.Attributes["name"].Value;
				string descript = gameNode.InnerText;

				GameInfoClass info = new GameInfoClass(name, id, img, link_android, link_ios, descript);
				infos.Add(info);
			}
			catch (Exception exception)
			{
				Debug.LogWarning("Error in ReadGames: " + exception.Message);
				error = "Error in ReadGames: " + exception.Message;
			}
		}
		// OrderBy is stable, so games sharing an id keep their document order.
		infos = infos.OrderBy(i => i.Id).ToList();
	}

    void CheckFonts()
    {
        // Example: a 1080-pixel-high screen gives 36 for labels, boxes and buttons, 38 for custom
        // styles whose name contains H2 and 42 for H1; the H2 test comes first, so a name
        // containing both gets 38.
        int fontSize = Screen.height / 30;
        GUI.skin.label.fontSize = fontSize;
        GUI.skin.box.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;
        foreach (GUIStyle item in GUI.skin.customStyles)
        {
            item.fontSize =
                item.name.Contains("H2") ? fontSize + 2 :
                    item.name.Contains("H1") ? fontSize + 6 :
                        fontSize;
                
        }
    }
}

/// <summary>
/// One catalog entry: its parsed data, its image once loaded, and the screen span of its last drawn
/// panel, which is used for tap hit-testing.
/// </summary>
public class GameInfoClass
{
	public int Id;
	public string Name, Description;
	public Texture2D Image;
	public string ImgUrl;
	string linkAndroid, linkIos;
	public float TopY, BottomY;
	public float ImgProgress;

	public GameInfoClass(string name, int id, string img, string link_android, string link_ios, string description)
	{
		Id = id;
		Description = description;
		ImgUrl = img;
		linkAndroid = link_android;
		linkIos = link_ios;
		Name = name;
	}

	public string ActualLink
	{
		get
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				return linkAndroid;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return linkIos;
			}
			return string.Empty;
		}
	}

	public void Draw()
	{
		GUILayout.BeginVertical(GUI.skin.window);
		GUILayout.Label(Name, "nameLabel");
		if (Image != null)
		{
			// Example: a 512 by 256 texture gives aspect 2, so the reserved rect is half as tall
			// as it is wide.
			Rect imagePos = GUILayoutUtility.GetAspectRect(1f * Image.width / Image.height);
            GUI.DrawTexture(imagePos, Image, ScaleMode.ScaleToFit);
			
		}
		else
		{
			string text = string.Format("Loading: {0}%", (ImgProgress * 100).ToString("0.#"));
			GUILayout.Label(text);
		}
		GUILayout.Label(Description);

		GUILayout.EndVertical();
		// Layout rects are valid only during Repaint; GUIToScreenPoint maps them past the scroll
		// view into screen space, so TopY and BottomY follow scrolling. Before the first repaint
		// both are 0 and no tap can hit the panel.
		if (Event.current.type == EventType.Repaint)
		{
			Rect rect = GUILayoutUtility.GetLastRect();
			TopY = GUIUtility.GUIToScreenPoint(new Vector2(0f, rect.y)).y;
			BottomY = GUIUtility.GUIToScreenPoint(new Vector2(0f, rect.yMax)).y;
		}
	}
}
