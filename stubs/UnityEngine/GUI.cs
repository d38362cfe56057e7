// Stand-in for the Unity 4 engine: immediate-mode GUI drawn into a text screen, a line a control.
// GUILayout places its controls at the end of each area; what a frame asks of the layout
// (GetLastRect, GetAspectRect, scroll views) comes from the frame before, as it does not change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum EventType { Layout, Repaint }

    public class Event
    {
        /// <summary>
        /// Event.current is one shared event whose type stays Repaint unless code sets it, unlike
        /// Unity, where it holds a new event for each OnGUI call, Layout and Repaint among them.
        /// </summary>
        public static Event current = new Event { type = EventType.Repaint };
        public EventType type;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public int fontSize;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public TextAnchor alignment;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; padding = other.padding; alignment = other.alignment; }

        float LineHeight { get { return (fontSize > 0 ? fontSize : 16) * 1.3f; } }
        /// <summary>
        /// Height counts newline-separated lines and ignores width: two lines at fontSize 0 give 2
        /// × 16 × 1.3 = 41.6 plus top and bottom padding. Unity's CalcHeight also wraps the text to
        /// the width for a word-wrapping style.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return content.text.Split('\n').Length * LineHeight + padding.top + padding.bottom; }
        internal float CalcWidth(string text) { return text.Length * LineHeight * 0.45f + padding.left + padding.right; }

        public static implicit operator GUIStyle(string name) { return GUI.skin.FindStyle(name); }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { name = "label" }, box = new GUIStyle { name = "box" };
        public GUIStyle button = new GUIStyle { name = "button" }, window = new GUIStyle { name = "window" };
        public GUIStyle[] customStyles = new GUIStyle[0];

        // A style the skin lacks is a blank one of that name.
        public GUIStyle FindStyle(string styleName)
        {
            // Unity's FindStyle gives null for a style the skin lacks.
            return new[] { label, box, button, window }.Concat(customStyles).FirstOrDefault(s => s.name == styleName) ?? new GUIStyle { name = styleName };
        }
    }

    public sealed class GUILayoutOption
    {
        internal bool width;
        internal float value;
    }

    public static class GUI
    {
        internal class Control
        {
            internal string kind, style, text;
            internal Rect rect;
            internal bool enabled;
            internal GUILayout.Entry entry;
            public override string ToString() { return string.Format("{0} {1} {2} {3}{4}", kind, style, text, entry != null ? entry.rect : rect, enabled ? "" : " disabled"); }
        }

        static GUISkin current;
        static readonly GUISkin defaultSkin = new GUISkin();
        internal static List<Control> controls = new List<Control>();
        internal static string click;
        internal static int clickIndex, clickSeen;
        internal static bool clickFound;

        public static bool enabled = true;
        public static GUISkin skin { get { return current ?? defaultSkin; } set { current = value; } }

        internal static Control Add(string kind, GUIStyle style, string text, Rect rect)
        {
            Control c = new Control { kind = kind, style = style.name, text = text, enabled = enabled };
            Vector2 clip = GUILayout.Clip;
            c.rect = new Rect(rect.x + clip.x, rect.y + clip.y, rect.width, rect.height);
            controls.Add(c);
            return c;
        }

        internal static string Quote(string text) { return "\"" + text + "\""; }
        internal static string Name(Texture t) { return "[" + (t == null ? "" : t.name) + "]"; }

        // A button or toggle is pressed when it is the one that a `click` names and GUI is enabled.
        internal static bool Press(string text, GUIStyle style)
        {
            if (click == null || (text != click && style.name != click) || ++clickSeen != clickIndex) return false;
            clickFound = true;
            return enabled;
        }

        public static void Label(Rect position, string text) { Add("Label", skin.label, Quote(text), position); }
        public static void Label(Rect position, Texture image) { Add("Label", skin.label, Name(image), position); }
        public static void Box(Rect position, string text) { Add("Box", skin.box, Quote(text), position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Add("Texture", new GUIStyle(), Name(image), position); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Add("Button", style, Quote(text), position);
            return Press(text, style);
        }

        internal static void BeginFrame()
        {
            controls = new List<Control>();
            clickSeen = 0;
            clickFound = false;
            GUILayout.BeginFrame();
        }
    }

    public static class GUILayout
    {
        internal class Entry
        {
            internal List<Entry> kids;
            internal bool horizontal, scroll, flex;
            internal float w = -1, h = -1, aspect, textW, textH;
            internal Rect rect, local;
            internal Vector2 scrollPos;
            internal int index;
        }

        static List<Entry> entries = new List<Entry>(), last = new List<Entry>();
        static readonly Stack<Entry> groups = new Stack<Entry>();
        static readonly Stack<Vector2> clips = new Stack<Vector2>();
        static int lastIndex = -1;

        internal static Vector2 Clip { get { return clips.Count > 0 ? clips.Peek() : Vector2.zero; } }
        internal static Entry Previous(int index) { return index >= 0 && index < last.Count ? last[index] : new Entry(); }

        internal static void BeginFrame()
        {
            last = entries;
            entries = new List<Entry>();
            groups.Clear();
            clips.Clear();
        }

        internal static Entry Add(Entry e, GUILayoutOption[] options)
        {
            foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
                if (o.width) e.w = o.value; else e.h = o.value;
            e.index = entries.Count;
            entries.Add(e);
            if (groups.Count > 0) groups.Peek().kids.Add(e);
            lastIndex = e.index;
            return e;
        }

        static Entry Leaf(string kind, GUIStyle style, string text, string shown, GUILayoutOption[] options)
        {
            Entry e = Add(new Entry { textW = style.CalcWidth(text), textH = style.CalcHeight(new GUIContent(text), 0) }, options);
            GUI.Add(kind, style, shown, new Rect()).entry = e;
            return e;
        }

        static void Begin(Entry e, GUILayoutOption[] options)
        {
            e.kids = new List<Entry>();
            Add(e, options);
            groups.Push(e);
        }

        static void End() { lastIndex = groups.Pop().index; }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = true, value = width }; }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption { value = height }; }

        public static void BeginArea(Rect screenRect)
        {
            Begin(new Entry { rect = screenRect }, null);
            clips.Push(new Vector2(screenRect.x, screenRect.y));
        }

        /// <summary>
        /// Only the style's padding is used; the text and the style's background are not shown,
        /// unlike Unity, which draws both behind the area.
        /// </summary>
        public static void BeginArea(Rect screenRect, string text, GUIStyle style)
        {
            RectOffset p = style.padding;
            BeginArea(new Rect(screenRect.x + p.left, screenRect.y + p.top, screenRect.width - p.left - p.right, screenRect.height - p.top - p.bottom));
        }

        public static void EndArea()
        {
            Entry area = groups.Peek();
            End();
            Place(area, area.rect, clips.Pop());
        }

        public static void BeginHorizontal() { Begin(new Entry { horizontal = true }, null); }
        public static void EndHorizontal() { End(); }
        public static void BeginVertical() { Begin(new Entry(), null); }
        /// <summary>
        /// The style is ignored, so its padding and background add nothing, unlike Unity.
        /// </summary>
        public static void BeginVertical(GUIStyle style) { Begin(new Entry(), null); }
        public static void EndVertical() { End(); }
        public static void FlexibleSpace() { Add(new Entry { flex = true }, null); }
        /// <summary>
        /// Space sets both width and height, so in a vertical group it also widens the group to at
        /// least pixels; Unity's Space adds only along the group's direction.
        /// </summary>
        public static void Space(float pixels) { Add(new Entry { w = pixels, h = pixels }, null); }

        // The scroll position stays within the content of the frame before.
        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            Entry before = Previous(entries.Count);
            float max = before.kids == null ? 0 : Math.Max(0, before.kids.Sum(k => k.rect.height) - before.rect.height);
            // The horizontal scroll is always reset to 0, unlike Unity, which keeps and returns x.
            scrollPosition = new Vector2(0, Mathf.Clamp(scrollPosition.y, 0, max));
            Begin(new Entry { scroll = true, scrollPos = scrollPosition }, null);
            clips.Push(new Vector2(before.rect.x, before.rect.y) - scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView() { End(); clips.Pop(); }

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUI.skin.button, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Leaf("Button", style, text, GUI.Quote(text), options);
            return GUI.Press(text, style);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Leaf(value ? "Toggle(on)" : "Toggle(off)", style, text, GUI.Quote(text), options);
            return GUI.Press(text, style) ? !value : value;
        }

        public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.label, options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Leaf("Label", style, text, GUI.Quote(text), options); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Label(content.text, style, options); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Leaf("Label", style, string.Empty, GUI.Name(image), options); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Leaf("Box", style, text, GUI.Quote(text), options); }

        internal static Rect AspectRect(float aspect)
        {
            return Previous(Add(new Entry { aspect = aspect }, null).index).local;
        }

        internal static Rect LastRect { get { return Previous(lastIndex).local; } }

        static float NaturalWidth(Entry e)
        {
            if (e.w >= 0) return e.w;
            if (e.kids == null) return e.textW;
            var widths = e.kids.Select(NaturalWidth);
            return e.horizontal ? widths.Sum() : widths.DefaultIfEmpty(0).Max();
        }

        static float NaturalHeight(Entry e, float width)
        {
            if (e.h >= 0) return e.h;
            if (e.kids == null) return e.aspect > 0 ? width / e.aspect : e.textH;
            if (e.scroll) return 0;
            float[] sizes = Sizes(e, width, width);
            return e.horizontal ? e.kids.Select((k, i) => NaturalHeight(k, sizes[i])).DefaultIfEmpty(0).Max() : sizes.Sum();
        }

        static bool Expands(Entry e, bool horizontal) { return e.flex || e.scroll || (horizontal && e.w < 0); }

        // Sizes of a group's children along its axis: their natural sizes, with what is left
        // shared among those that expand.
        static float[] Sizes(Entry g, float along, float width)
        {
            float[] s = g.kids.Select(k => g.horizontal ? NaturalWidth(k) : NaturalHeight(k, k.w >= 0 ? k.w : width)).ToArray();
            int n = g.kids.Count(k => Expands(k, g.horizontal));
            float extra = n > 0 ? Math.Max(0, along - s.Sum()) / n : 0;
            for (int i = 0; i < s.Length; i++) if (Expands(g.kids[i], g.horizontal)) s[i] += extra;
            return s;
        }

        static void Place(Entry e, Rect r, Vector2 clip)
        {
            e.rect = r;
            e.local = new Rect(r.x - clip.x, r.y - clip.y, r.width, r.height);
            if (e.kids == null) return;
            if (e.scroll) clip = new Vector2(r.x, r.y) - e.scrollPos;
            float[] s = e.scroll ? e.kids.Select(k => NaturalHeight(k, k.w >= 0 ? k.w : r.width)).ToArray() : Sizes(e, e.horizontal ? r.width : r.height, r.width);
            float x = e.scroll ? clip.x : r.x, y = e.scroll ? clip.y : r.y;
            for (int i = 0; i < s.Length; i++)
            {
                Entry k = e.kids[i];
                if (e.horizontal)
                {
                    Place(k, new Rect(x, y, s[i], k.h >= 0 ? k.h : k.kids != null ? r.height : NaturalHeight(k, s[i])), clip);
                    x += s[i];
                }
                else
                {
                    Place(k, new Rect(x, y, k.w >= 0 ? k.w : r.width, s[i]), clip);
                    y += s[i];
                }
            }
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetAspectRect(float aspect) { return GUILayout.AspectRect(aspect); }
        public static Rect GetLastRect() { return GUILayout.LastRect; }
    }

    public static class GUIUtility
    {
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint + GUILayout.Clip; }
    }
}
