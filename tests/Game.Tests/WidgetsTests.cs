/*
 * Builds small UI trees with the Host helpers (Go, Ui, With, Canvas) and drives shared widgets by
 * advancing Player time and reading transforms, scales and labels. Inactive creates each widget's
 * object inactive, lets the test set its fields and only then activates it. The tests cover the
 * difficulty toggle group kept in step with MainManager, the main menu bookmark's drop, drag and
 * spring-back, and the scroll header with a resizeable scroll. They also cover layout helpers
 * (child scaling, canvas toggling, grid scaling, overlay fade, aspect scaling, keyboard lift) and
 * debug components that remove themselves when not debugging.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Host;
using Object = UnityEngine.Object;

/// <summary>Shared widgets on small trees of the screens that hold them; the debug panels.</summary>
public class WidgetsTests : GameTest
{
    /// <summary>
    /// A child RectTransform sized w by h, 100 by 100 unless given.
    /// </summary>
    static RectTransform Rect(Component parent, string name, float w = 100, float h = 100) => With(Ui<RectTransform>(parent, name), r => r.sizeDelta = new Vector2(w, h));
    /// <summary>
    /// A root canvas whose CanvasScaler uses a 1080 by 1920 reference resolution; the grid and
    /// keyboard numbers below depend on it.
    /// </summary>
    static Transform Root(string name) => With(Canvas<CanvasScaler>(new GameObject(name)), s => s.referenceResolution = new Vector2(1080, 1920)).transform;

    /// <summary>
    /// The component is added while its object is inactive, so Unity defers its Awake and OnEnable
    /// until SetActive(true). This way the widget starts with the fields that set assigned.
    /// </summary>
    static T Inactive<T>(Component parent, string name, System.Action<T> set) where T : Component
    {
        var go = Go(parent, name);
        go.SetActive(false);
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void TheDifficultyToggleGroupKeepsOneChoiceInStepWithTheGame()
    {
        StartApp();
        var buttons = new AnimatedToggleButton[3];
        // Three toggle buttons, each with normal and active content, become the easy, normal and
        // hard buttons in that order.
        var group = Inactive<DifficultyToggleGroup>(Root("Alert"), "Difficulty", g =>
        {
            for (int i = 0; i < 3; i++)
                buttons[i] = With(Ui<AnimatedToggleButton>(g, "B" + i), b => { b.normalContent = Go(b, "Normal"); b.activeContent = Go(b, "Active"); });
            (g.easyButton, g.normalButton, g.hardButton) = (buttons[0], buttons[1], buttons[2]);
            g.onStateChange = new UnityEngine.Events.UnityEvent();
        });
        Player.Tick();
        // The group starts with one id selected: the game's current difficulty, as the lowercased
        // enum name.
        Assert.Equal(new[] { MainManager.Instance.Difficulty.ToString().ToLower() }, group.ActiveIds);

        buttons[2].Click();
        Assert.Equal(GameDifficulty.Hard, MainManager.Instance.Difficulty);
        Assert.Equal(new[] { "hard" }, group.ActiveIds);
        Assert.True(buttons[2].activeContent.activeSelf && buttons[0].normalContent.activeSelf);
        // The only choice cannot be turned off.
        buttons[2].Click();
        Assert.True(group.IsSelected("hard") && group.ActiveCount == 1);
        // A change made elsewhere moves the selection.
        MainManager.Instance.Difficulty = GameDifficulty.Easy;
        Assert.Equal(new[] { "easy" }, group.ActiveIds);
    }

    [Fact]
    public void TheMainMenuBookmarkDropsInPullsDownAndSpringsBack()
    {
        var bookmark = Inactive<SuperBookmark>(Root("MainMenu"), "Bookmark", b => { b.pinkShape = Ui<Image>(b, "Pink"); b.logo = Ui<Image>(b, "Logo"); b.shine = Ui<Image>(b, "Shine"); });
        // Before Show, the pink shape sits at y 980. Hide returns it there at the end of the test.
        Assert.Equal(980, bookmark.pinkShape.rectTransform.anchoredPosition.y);
        bookmark.Show();
        Assert.False(bookmark.shine.enabled);
        Player.Run(2.5f);
        Assert.Equal(303, bookmark.pinkShape.rectTransform.anchoredPosition.y, 1);
        Assert.Equal(-225, bookmark.logo.rectTransform.anchoredPosition.y, 1);
        Assert.True(bookmark.shine.enabled);

        // The pointer handlers get null event data. The drag comes from the mouse moving from y
        // 1000 to 940 while pressed, a 60 pull that the bookmark's local y follows.
        Player.SetMouse(new Vector2(500, 1000), true);
        bookmark.OnPointerDown(null);
        Player.SetMouse(new Vector2(500, 940), true);
        Player.Tick();
        Assert.Equal(-60, bookmark.transform.localPosition.y, 1);
        bookmark.OnPointerUp(null);
        // Released, it springs back to 0 within 1.2 seconds.
        Player.Run(1.2f);
        Assert.Equal(0, bookmark.transform.localPosition.y, 1);

        bookmark.Hide();
        Player.Run(0.5f);
        Assert.Equal(980, bookmark.pinkShape.rectTransform.anchoredPosition.y, 1);
    }

    [Fact]
    public void AScrollHeaderSlidesWithItsButtonsAndAResizeableScrollFitsItsContent()
    {
        var root = Root("Canvas");
        var header = Inactive<ScrollHeaderController>(root, "Header", h =>
        {
            ((RectTransform)h.transform).sizeDelta = new Vector2(1080, 120);
            h.startsHidden = true;
            h.title = Ui<TextMeshProUGUI>(h, "Title");
            h.buttonsToShow = new[] { Ui<AnimatedButton>(h, "Back"), Ui<AnimatedButton>(h, "Help") };
        });
        var rect = (RectTransform)header.transform;
        // With startsHidden the header starts at y 270 and its buttons at scale zero.
        Assert.Equal(270, rect.anchoredPosition.y);
        Assert.All(header.buttonsToShow, b => Assert.Equal(Vector3.zero, b.transform.localScale));
        header.Show(); header.Hide(); // hidden again before its buttons came in: they stay out
        Player.Run(1);
        Assert.All(header.buttonsToShow, b => Assert.Equal(0, b.transform.localScale.x, 2));
        header.Show();
        Player.Run(1);
        Assert.Equal(0, rect.anchoredPosition.y, 1);
        Assert.All(header.buttonsToShow, b => Assert.Equal(1, b.transform.localScale.x, 2));

        // The power-ups list: a viewport 200 to 600 wide, scrolling only past 600.
        var list = Inactive<ScrollRect>(root, "Inventory", s =>
        {
            ((RectTransform)s.transform).sizeDelta = new Vector2(600, 200);
            // The viewport may range from minWidth 200 up to the ScrollRect's own 600.
            s.viewport = Rect(s, "Viewport");
            s.content = Rect(s.viewport, "Content", 300);
            s.gameObject.AddComponent<ScrollRectResizeable>().minWidth = 200;
        });
        var fit = list.GetComponent<ScrollRectResizeable>();
        Player.Tick();
        // Content 300 wide fits within 200 to 600, so the viewport takes 300 and horizontal
        // scrolling is off.
        Assert.Equal(300, list.viewport.sizeDelta.x);
        Assert.False(list.horizontal);
        // A request of 800 is capped at 600 and eases there over time. With the content wider than
        // the viewport, horizontal scrolling turns on.
        fit.UpdateSize(800);
        Player.Run(0.5f);
        Assert.Equal(600, list.viewport.sizeDelta.x, 1);
        Assert.True(list.horizontal);
        // A request of 50 is raised to the 200 minimum. With false the size is applied at once, as
        // the assert on the next line reads it with no frame run.
        fit.UpdateSize(50, false);
        Assert.Equal(200, list.viewport.sizeDelta.x);
        Assert.False(list.horizontal);
    }

    [Fact]
    public void LayoutHelpersAnimateScaleAndMoveTheirTrees()
    {
        var root = Root("Canvas");
        var children = Inactive<AnimateChildren>(root, "Cards", a => { for (int i = 0; i < 3; i++) Rect(a, "Card" + i); });
        Player.Tick();
        // AnimateChildren starts its children at scale zero and grows them to 1 within a second;
        // Hide shrinks them back to 0.
        Assert.All(children.transform.Cast<Transform>(), c => Assert.Equal(Vector3.zero, c.localScale));
        Player.Run(1);
        Assert.All(children.transform.Cast<Transform>(), c => Assert.Equal(1, c.localScale.x, 2));
        children.Hide();
        Player.Run(1);
        Assert.All(children.transform.Cast<Transform>(), c => Assert.Equal(0, c.localScale.x, 2));

        // A screen shown again just after it was hidden pops its items back in whole.
        var screen = Inactive<CanvasToggler>(root, "Screen", c => c.itemsToAnimate = new[] { Rect(c, "Item") });
        screen.Show(); Player.Run(1);
        // Hide and Show in the same frame: after a second the item must be at full scale, not left
        // shrunk.
        screen.Hide(); screen.Show(); Player.Run(1);
        Assert.Equal(1, screen.itemsToAnimate[0].localScale.x, 2);

        // A grid designed on a 720-wide canvas, shown on a 1080-wide one.
        var small = Root("Small");
        small.GetComponent<CanvasScaler>().referenceResolution = new Vector2(720, 1280);
        // childLevel 1 scales the icons one level below each grid item. The cell size scales by
        // 1080 / 720 = 1.5, so 200 by 100 becomes 300 by 150.
        var grid = Inactive<GridLayoutGroup>(small, "Grid", g => { g.cellSize = new Vector2(200, 100); for (int i = 0; i < 2; i++) Rect(Rect(g, "Item" + i), "Icon"); g.gameObject.AddComponent<GridLayoutScaler>().childLevel = 1; });
        Player.Tick();
        Assert.Equal(new Vector2(300, 150), grid.cellSize);
        Assert.Equal(1.475f, grid.transform.GetChild(1).GetChild(0).localScale.x, 3);

        // The overlay starts disabled, fades in to alpha 0.7 within 0.6 seconds, and disables its
        // image again after Hide.
        var overlay = Inactive<Image>(root, "Overlay", i => i.gameObject.AddComponent<OverlayBackground>()).GetComponent<OverlayBackground>();
        var image = overlay.GetComponent<Image>();
        Assert.False(image.enabled);
        overlay.Show();
        Player.Run(0.6f);
        Assert.True(image.enabled);
        Assert.Equal(0.7f, image.color.a, 2);
        overlay.Hide();
        Player.Run(0.5f);
        Assert.False(image.enabled);

        // The podium on a taller screen than the 750x1334 reference.
        (Player.ScreenWidth, Player.ScreenHeight) = (1125, 2436);
        var podium = Inactive<ScaleAccordingToCanvas>(Ui<RectTransform>(new GameObject("NoCanvas").AddComponent<RectTransform>(), "P"), "Podium", p => p.applyOnZ = false);
        Player.Tick();
        Assert.Equal(0.821f, podium.transform.localScale.y, 3);
        Assert.Equal(1, podium.transform.localScale.z);

        // A focused input near the bottom lifts the form above a 600-high keyboard, plus a quarter of the reference height.
        (Player.ScreenWidth, Player.ScreenHeight) = (1080, 1920);
        var form = Inactive<MoveUpOnKeyboardOpen>(root, "Form", m =>
        {
            m.container = Rect(m, "Content");
            var input = Inactive<InputField>(m.container, "Email", i => ((RectTransform)i.transform).sizeDelta = new Vector2(600, 100));
            ((RectTransform)input.transform).anchoredPosition = new Vector2(0, -800);
            m.inputs = new[] { input };
        });
        Player.KeyboardArea = new Rect(0, 0, 1080, 600);
        form.inputs[0].ActivateInputField();
        Player.Run(0.6f);
        var content = (RectTransform)form.container;
        Assert.Equal(850 + 600 + 480, content.offsetMax.y, 1);
        Assert.Equal(850 + 600 + 480, content.offsetMin.y, 1);
        // When the input loses focus, the container slides back to offset 0.
        form.inputs[0].DeactivateInputField();
        Player.Run(0.6f);
        Assert.Equal(0, content.offsetMin.y, 1);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void DebugPanelsAreInertWhileNotDebugging()
    {
        // Target is removed through DestroyOnPlay below. The panel with DestroyIfRelease, the FPS
        // counter and the multiplayer test panel must also be gone after one tick.
        var target = new GameObject("Target");
        var root = Root("Debug");
        var panel = Inactive<RectTransform>(root, "DebugPanel", p =>
        {
            p.gameObject.AddComponent<DestroyIfRelease>();
            p.gameObject.AddComponent<GameObjectToggleGUI>().gameObjects = new[] { new GameObjectToggleGUI.GameObjectItem { text = "Target", gameObject = target } };
            With(Ui<CanvasContainerTests>(p, "Insets"), c => { c.topLabel = Ui<TextMeshProUGUI>(c, "Top"); c.bottomLabel = Ui<TextMeshProUGUI>(c, "Bottom"); });
        });
        var fps = new GameObject("FPS").AddComponent<FPSCounter>();
        var mp = Inactive<MultiplayerGameTest>(root, "MultiplayerGameTest", m => m.startPoints = 100);
        Inactive<DestroyOnPlay>(root, "EditorOnly", d => d.target = target.transform);
        Player.Tick();
        // These use Unity's == on destroyed objects, which is true once each object has been
        // destroyed.
        Assert.True(panel == null && fps == null && mp == null && target == null);

        // The scroll test panel scrolls to its target on the Space key.
        var scroll = Inactive<ScrollRect>(root, "Scroll", s =>
        {
            ((RectTransform)s.transform).sizeDelta = new Vector2(600, 400);
            s.viewport = Rect(s, "Viewport", 600, 400);
            s.content = With(Rect(s.viewport, "Content", 600, 2000), c => c.anchorMin = c.anchorMax = c.pivot = new Vector2(0.5f, 1));
            s.horizontal = false;
            s.gameObject.AddComponent<ScrollToAnimatedTests>().target = With(Rect(s.content, "Target", 600, 100), t => { t.anchorMin = t.anchorMax = new Vector2(0.5f, 1); t.anchoredPosition = new Vector2(0, -1500); });
        });
        // Space is held for exactly one tick, then released.
        Player.SetKey(KeyCode.Space, true); Player.Tick(); Player.SetKey(KeyCode.Space, false);
        Player.Run(1);
        // The target sits 1500 down a 2000-high content, so reaching it needs a scroll past 1000.
        Assert.True(scroll.content.anchoredPosition.y > 1000, "no scroll to the target");
        Assert.Empty(Player.Exceptions);
    }
}
