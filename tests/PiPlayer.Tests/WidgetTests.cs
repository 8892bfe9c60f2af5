/*
 * Builds UI widgets directly in a TestHost, without a scene file, and checks each one's behaviour.
 * Scene.Place creates an object inactive, runs a setup delegate that fills fields before Awake,
 * then activates it. Tests then step frames, move and press the host mouse, or run console click
 * commands, and assert on sprites, active flags, colours, alphas, slider values, positions,
 * sibling order and callbacks. Frames sleeps 16 ms before each engine frame, so time-based
 * behaviour such as fades, hover delays and double-click guards advances the way it would at about
 * 60 fps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PiPlayer.Tests
{
    // Places components as a scene would and drives the stand-in's frames and input.
    static class Scene
    {
        // A new object (with the engine components a scene gives it) carrying T, set up before its Awake, then active.
        public static T Place<T>(string name, Action<T> setup = null, float x = 0f, float y = 0f, params Type[] with) where T : Component
        {
            // Components listed in with are added at construction, so they already exist when T is
            // added and set up.
            var go = new GameObject(name, with);
            // Unity does not call Awake on an inactive object, so T's Awake waits until the
            // SetActive(true) below, after setup has run.
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, 0f);
            // T may bring components of its own (its child objects and Image fields are used by
            // setup delegates in these tests), so setup can reach them before Awake.
            T c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) { Thread.Sleep(16); Engine.RunFrame(); } }
        /// <summary>
        /// Runs frames until Time.time passes the end, so it relies on time advancing across the
        /// sleeps in Frames.
        /// </summary>
        public static void Wait(float seconds) { float end = Time.time + seconds; while (Time.time < end) Frames(1); }
        /// <summary>
        /// With down null only the pointer moves; true or false also presses or releases button 0.
        /// One frame then runs so the event system sees the change.
        /// </summary>
        public static void Mouse(float x, float y, bool? down = null)
        {
            Input.HostMouse(x, y);
            if (down.HasValue) Input.HostButton(0, down.Value);
            Frames(1);
        }
        public static string Text(string key) { return Singleton<LocalizationConfig>.Instance.GetStringByName(key); }
    }

    public class WidgetTests
    {
        [Fact]
        public void StateButtonsShowTheSpriteOfTheirState()
        {
            using (new TestHost())
            {
                var clicks = new List<int>();
                // Four named sprites are set before Awake so later asserts can tell by name which
                // state is shown.
                var b = Scene.Place<MultiStateButton>("Loop", m => { for (int i = 0; i < 4; i++) m._StateImages[i].sprite = new Sprite { name = "s" + i }; });
                // The handler records the state the button reports and applies it, as a caller
                // using the button would.
                b._OnClick += s => { clicks.Add(s); b.SetState(s); };
                // The sleeps separate clicks; the two back-to-back clicks record only one state,
                // so clicks ends as [1, 2] after three clicks.
                Thread.Sleep(320);
                ConsoleHost.Execute("click Loop");
                ConsoleHost.Execute("click Loop");
                Thread.Sleep(320);
                ConsoleHost.Execute("click Loop");
                Assert.Equal(new[] { 1, 2 }, clicks);
                Assert.Equal("s2", b.GetComponent<Image>().sprite.name);
                // Only the state object for the current state, 2, is active.
                Assert.Equal(new[] { false, false, true, false }, b._StateObject.Select(o => o.activeSelf));
                b.SetState(3);
                Thread.Sleep(320);
                ConsoleHost.Execute("click Loop");
                // From state 3 the next click reports 0: the four states wrap around.
                Assert.Equal(0, clicks.Last());
                // Before any click, each setSprite shows the next state's sprite.
                var cycle = Scene.Place<MultiStateButton>("Cycle", m => { for (int i = 0; i < 4; i++) m._StateImages[i].sprite = new Sprite { name = "s" + i }; });
                cycle.setSprite();
                cycle.setSprite();
                Assert.Equal("s1", cycle.GetComponent<Image>().sprite.name);

                var ti = Scene.Place<MultiStateToggleImage>("Gyro");
                ti.GetComponent<Toggle>().isOn = true;
                // On selects sprite 1 and off sprite 0, set at once on the toggle change without a
                // frame.
                Assert.Same(ti._StateSprites[1], ti.currentImage.sprite);
                ti.GetComponent<Toggle>().isOn = false;
                Assert.Same(ti._StateSprites[0], ti.currentImage.sprite);

                // The Button's target graphic is set to its Image before Awake; the switch starts
                // on its off sprite.
                var sw = Scene.Place<UISwitchSpriteButton>("Switch", s => s.GetComponent<Button>().targetGraphic = s.GetComponent<Image>(), 0f, 0f, typeof(Image), typeof(Button));
                Assert.Same(sw.spriteOff, sw.GetComponent<Image>().sprite);
                sw.SetState(true);
                Assert.Same(sw.spriteOn, sw.GetComponent<Image>().sprite);
                // GetStare reports the on/off state set just before.
                Assert.True(sw.GetStare());
            }
        }

        [Fact]
        public void TogglesDriveTheirTargetsAndTextColour()
        {
            using (new TestHost())
            {
                var tao = Scene.Place<ToggleActiveObject>("Panel", null, 0f, 0f, typeof(Toggle));
                Scene.Frames(1);
                Toggle t = tao.GetComponent<Toggle>();
                t.isOn = true;
                Assert.All(tao._TargetObjects, o => Assert.True(o.activeSelf));
                tao.gameObject.SetActive(false);
                // Disabling the holder turns the first target off and leaves the other three on.
                Assert.Equal(new[] { false, true, true, true }, tao._TargetObjects.Select(o => o.activeSelf));
                tao.gameObject.SetActive(true);
                t.isOn = false;
                Assert.All(tao._TargetObjects, o => Assert.False(o.activeSelf));

                // Colours are set before Awake; the old colour shows while the toggle is off, the
                // new one while it is on.
                var ct = Scene.Place<UIChangeTextColor>("Label", c => { c._textColorold = Color.red; c._textColornew = Color.blue; });
                Assert.Equal(Color.red, ct._LocaliaedText.color);
                ct._Toggle.isOn = true;
                Assert.Equal(Color.blue, ct._LocaliaedText.color);
                ct._Toggle.isOn = false;
                Assert.Equal(Color.red, ct._LocaliaedText.color);
            }
        }

        [Fact]
        public void FadeHidesAtStartAndFadesTheGroupInAndOut()
        {
            using (new TestHost())
            {
                // A high fade speed so 20 frames are enough for a full fade either way.
                var fade = Scene.Place<UIFade>("Toast", f => f.fadeSpeed = 30f, 0f, 0f, typeof(CanvasGroup));
                CanvasGroup g = fade.GetComponent<CanvasGroup>();
                // Instance refers to the component placed last.
                Assert.Same(fade, UIFade.Instance);
                Assert.False(g.blocksRaycasts);
                Scene.Frames(20);
                Assert.Equal(0f, g.alpha);
                // Raycasts are blocked again at once, while alpha only rises over the following
                // frames.
                fade.UIShow();
                Assert.True(g.blocksRaycasts);
                Scene.Frames(1);
                Assert.True(g.alpha > 0f);
                Scene.Frames(20);
                Assert.Equal(1f, g.alpha);
                fade.UIHide();
                Scene.Frames(20);
                Assert.Equal(0f, g.alpha);
            }
        }

        [Fact]
        public void TemplateColorFontThemesImageTextAndButtonFromAppInfo()
        {
            using (new TestHost())
            {
                var bg = Scene.Place<TemplateColorFont>("Bg", t => t._CurrentColorType = TemplateColorFont.ETemplateColor.ETC_BACKGROUND_COLOR, 0f, 0f, typeof(Image));
                Assert.Equal(new Color32(0x1e, 0x1e, 0x1e, 0xff), (Color32)bg.GetComponent<Image>().color);
                var title = Scene.Place<TemplateColorFont>("Title", t => t._CurrentFontType = TemplateColorFont.EFontTemplate.EFT_SMALL, 0f, 0f, typeof(Text));
                Assert.Equal(new Color32(0xb3, 0xb3, 0xb3, 0xff), (Color32)title.GetComponent<Text>().color);
                Assert.Equal(14, title.GetComponent<Text>().fontSize);
                // For the button type the Image takes the base colour and the Button's ColorBlock
                // gets white normal, a lighter highlight, a darker press, and the base colour at
                // alpha 0x66 (102/255, 0.4) when disabled.
                var ok = Scene.Place<TemplateColorFont>("Ok", t => t._CurrentColorType = TemplateColorFont.ETemplateColor.ETC_BUTTOM_COLOR, 0f, 0f, typeof(Image), typeof(Button));
                ColorBlock cb = ok.GetComponent<Button>().colors;
                Assert.Equal(new Color32(0x00, 0x8c, 0xff, 0xff), (Color32)ok.GetComponent<Image>().color);
                Assert.Equal(Color.white, cb.normalColor);
                Assert.Equal(new Color32(0x33, 0xa3, 0xff, 0xff), (Color32)cb.highlightedColor);
                Assert.Equal(new Color32(0x00, 0x70, 0xcc, 0xff), (Color32)cb.pressedColor);
                Assert.Equal(new Color32(0x00, 0x8c, 0xff, 0x66), (Color32)cb.disabledColor);
            }
        }

        [Fact]
        public void HoverTipShowsTheKeysTextAtTheMouseAfterASecond()
        {
            using (var host = new TestHost())
            {
                host.Boot();
                // Set to 2K because the tip's offset from the mouse depends on the screen type.
                MonoSingleton<AppMain>.Instance.mCurrentScreenType = AppMain.SCREENTYPE._2K;
                // Each view gets a LocalizedText before Awake so the tip can write the key's text
                // into it.
                var tips = Scene.Place<HoverTips>("Tips", h => { foreach (GameObject v in h.mViewObj) v.AddComponent<LocalizedText>(); }, 0f, 0f, typeof(CanvasGroup));
                CanvasGroup group = tips.GetComponent<CanvasGroup>();
                Assert.All(tips.mViewObj.Take(3), v => Assert.False(v.activeSelf));
                Scene.Mouse(400, 300);
                tips.ShowTips(Vector3.zero, "app_ok_btn", false);
                // Half a second in the tip is still invisible; by 1.2 s it is fully shown, so it
                // appears after a delay of about a second.
                Scene.Wait(0.5f);
                Assert.Equal(0f, group.alpha);
                Scene.Wait(0.7f);
                Assert.Equal(1f, group.alpha);
                // For this call the second of the first three views is the one shown.
                Assert.Equal(new[] { false, true, false }, tips.mViewObj.Take(3).Select(v => v.activeSelf));
                Assert.Equal(Scene.Text("app_ok_btn"), tips.mViewObj[1].GetComponent<LocalizedText>().text);
                // Right of the mouse by 15 px plus half the tip's width (100), 50 px lower at 2K.
                Vector2 expected = tips.canvas.transform.InverseTransformPoint(new Vector3(465f, 250f, 0f));
                Assert.Equal(expected, ((RectTransform)tips.mViewObj[1].transform).anchoredPosition);
                tips.Hide();
                Assert.False(tips.mViewObj[1].activeSelf);

                // The key follows the MultiStateButton's state as an index into mTipKey, updated
                // on the next frame.
                var key = Scene.Place<ToolTipsKey>("Pause", k => k.mTipKey = new List<string> { "player_pause", "player_play" }, 0f, 0f, typeof(MultiStateButton));
                Scene.Frames(1);
                Assert.Equal("player_pause", key.mLocalizedKey);
                key.GetComponent<MultiStateButton>().SetState(1);
                Scene.Frames(1);
                Assert.Equal("player_play", key.mLocalizedKey);
            }
        }

        [Fact]
        public void SlidersShowTheTimeTipWhilePressedAndRoundOnRelease()
        {
            using (new TestHost())
            {
                Assert.NotNull(EventSystem.current);
                // End time 120000 ms, two minutes; the slider is placed at 640,360.
                var tip = Scene.Place<TipSlider>("Progress", s => s._EndTime = 120000, 640f, 360f, typeof(Image));
                var controls = new List<bool>();
                tip.OnControl += controls.Add;
                // Hovering shows the tip, and moving off hides it while nothing is pressed.
                Scene.Mouse(640, 360);
                Assert.True(tip._Tip.activeSelf);
                Scene.Mouse(640, 600);
                Assert.False(tip._Tip.activeSelf);
                Scene.Mouse(640, 360);
                Scene.Mouse(640, 360, true);
                Assert.True(tip.GetFocusStatus());
                // Pressing at the centre gives half of two minutes, 01:00, in both texts.
                Assert.Equal("01:00", tip._TipValue.text);
                Assert.Equal("01:00", tip._ValueFrom.text);
                // 25 px right gives 01:30, 0.75 of 120000 ms, so the slider spans 100 px here.
                Scene.Mouse(665, 360);
                Assert.Equal("01:30", tip._TipValue.text);
                Scene.Mouse(640, 600);
                // While pressed the tip stays up off the slider; release clears focus and hides
                // it.
                Assert.True(tip._Tip.activeSelf);
                Scene.Mouse(640, 600, false);
                Assert.False(tip.GetFocusStatus());
                Assert.False(tip._Tip.activeSelf);
                // OnControl fires true on press and false on release, once each.
                Assert.Equal(new[] { true, false }, controls);

                var col = Scene.Place<UISliderCollection>("Volume", s => s.maxValue = 10f, 640f, 160f, typeof(Image));
                var ends = new List<float>();
                col.SliderEndEvent.AddListener(ends.Add);
                Scene.Mouse(653, 160);
                Scene.Mouse(653, 160, true);
                Assert.True(col._IsPointer);
                // (653 − 640) / 100 + 0.5 = 0.63 of maxValue 10 gives 6.3 while held.
                Assert.Equal(6.3f, col.value, 3);
                Scene.Mouse(677, 160);
                // 677 gives 0.87, so 8.7 while dragging.
                Assert.Equal(8.7f, col.value, 3);
                Scene.Mouse(677, 160, false);
                Assert.False(col._IsPointer);
                // Release rounds 8.7 to 9 and SliderEndEvent fires once with that value.
                Assert.Equal(9f, col.value);
                Assert.Equal(new[] { 9f }, ends);
            }
        }

        [Fact]
        public void ItemCollectionBuildsItemsFromTheTemplateWithSelectionAndPageFoot()
        {
            using (new TestHost())
            {
                // The item template gets Image and Button, and the page foot a Text, before Awake.
                var list = Scene.Place<UIItemCollection>("List", c =>
                {
                    c._ItemsTemplate.gameObject.AddComponent<Image>();
                    c._ItemsTemplate.gameObject.AddComponent<Button>();
                    c._PageFoot.gameObject.AddComponent<Text>();
                });
                Text foot = list._PageFoot.GetComponent<Text>();
                // The template is hidden; items are clones of it.
                Assert.False(list._ItemsTemplate.gameObject.activeSelf);
                List<UIItemBase> items = list.CreateItems<UIItemBase>(3);
                for (int i = 0; i < 3; i++) { items[i].name = "item" + i; items[i].SetData("d" + i); }
                // With three items the foot reads "1 / 3" and the first item's data is the
                // selection.
                list.InitFootPage();
                Assert.Equal("1 / 3", foot.text);
                Assert.Equal("d0", list.GetSeletData());
                Scene.Frames(1);
                // A console click on List/item2 selects it by its path.
                ConsoleHost.Execute("click List/item2");
                Assert.Same(items[2], list.GetSelectItem());
                Assert.Equal("d2", list.GetSeletData());
                list.ClearItems();
                list.InitFootPage();
                // After ClearItems the foot reads "0 / 0" and nothing is selected.
                Assert.Equal("0 / 0", foot.text);
                Assert.Null(list.GetSelectItem());
            }
        }

        [Fact]
        public void CarouselPlacesItemsByCurvesAndSnapsOneSlotPerDrag()
        {
            using (new TestHost())
            {
                Assert.NotNull(EventSystem.current);
                // Position runs linearly from −1 to 1, while scale and alpha peak in the middle;
                // at most three items show, out of five children.
                var view = Scene.Place<LoopScrollView>("Carousel", v =>
                {
                    v.PositionCurve = AnimationCurve.Linear(0f, -1f, 1f, 1f);
                    v.ScaleCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0.5f));
                    v.AlphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
                    v._MaxShowCount = 3;
                    for (int i = 0; i < 5; i++) new GameObject("item" + i, typeof(Image), typeof(Button), typeof(LoopScrollViewItem)).transform.SetParent(v.Rect, false);
                }, 640f, 360f);
                Scene.Frames(1);
                LoopScrollViewItem[] it = Enumerable.Range(0, 5).Select(i => view.Rect.Find("item" + i).GetComponent<LoopScrollViewItem>()).ToArray();
                // Offsets past the middle wrap negative, so the five items sit around item 0 at 0.
                Assert.Equal(new[] { 0f, 1f, 2f, -2f, -1f }, it.Select(i => i._DragV));
                // With three shown, only offsets −1, 0 and 1 stay active.
                Assert.Equal(new[] { true, true, false, false, true }, it.Select(i => i.gameObject.activeSelf));
                // The centred item is the last sibling, so it draws on top.
                Assert.Equal(4, it[0].transform.GetSiblingIndex());
                Assert.Equal(Vector3.one, it[0].transform.localScale);
                // Offset 1 sits 200 px right of centre on the position curve.
                Assert.Equal(200f, it[1].transform.localPosition.x, 3);
                Assert.Equal(1f, it[0].GetComponent<Image>().color.a);
                Assert.Equal(view.GetAlpha(1f), it[1].GetComponent<Image>().color.a);
                Assert.True(it[1].GetComponent<Image>().color.a < 1f);

                int ends = 0;
                it[1]._OnCenterEndCallback = () => ends++;
                Scene.Mouse(640, 360);
                Scene.Mouse(640, 360, true);
                // A 100 px drag to the left moves every offset down.
                Scene.Mouse(540, 360);
                Assert.True(it[0]._DragV < 0f);
                Scene.Mouse(540, 360, false);
                // Runs frames until the snap animation ends, capped at 300.
                for (int n = 0; n < 300 && view._anim; n++) Engine.RunFrame();
                Assert.Equal(1, ends);
                Assert.InRange(it[1]._DragV, -0.01f, 0.01f);
                Assert.Equal(4, it[1].transform.GetSiblingIndex());
                // Item 1 is now centred and the callback fired once; the shown set is items 0 to
                // 2.
                Assert.Equal(new[] { true, true, true, false, false }, it.Select(i => i.gameObject.activeSelf));

                // DragNext animates by one slot; here it brings item 0 back to the centre.
                view.DragNext();
                for (int n = 0; n < 300 && view._anim; n++) Engine.RunFrame();
                Assert.InRange(it[0]._DragV, -0.01f, 0.01f);
            }
        }

        [Fact]
        public void ScrollSnapCentresTheNearestChildAndScalesItsItemsByCurve()
        {
            using (new TestHost())
            {
                Assert.NotNull(EventSystem.current);
                var content = new GameObject("Content", typeof(HorizontalLayoutGroup), typeof(ScrollCurveSize));
                content.GetComponent<ScrollCurveSize>().ScaleCurve = AnimationCurve.Linear(0f, 0.8f, 1f, 0.8f);
                for (int i = 0; i < 3; i++)
                {
                    var item = new GameObject("c" + i);
                    new GameObject("icon").transform.SetParent(item.transform, false);
                    // The third item has half the base size so its scaled icon ends smaller than
                    // the others.
                    item.AddComponent<ScrollCurveSizeItem>().SizeBase = i == 2 ? 0.5f : 1f;
                    item.transform.SetParent(content.transform, false);
                }
                var snap = Scene.Place<ScrollSnap>("Snap", s =>
                {
                    UnityEngine.Object.DestroyImmediate(s._CurveSize.gameObject);
                    s.centerSpeed = 60f;
                    // The content is assigned and parented before Awake so the snap finds it when
                    // it wakes.
                    s.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
                    s.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
                    content.transform.SetParent(s.transform, false);
                }, 640f, 360f, typeof(Image), typeof(ScrollRect), typeof(CanvasScaler));
                var centred = new List<int>();
                snap.onCenter += (go, i) => centred.Add(i);
                var rt = (RectTransform)content.transform;
                Scene.Frames(3);
                snap.SetCenterIndex(2);
                Scene.Frames(5);
                // Centring index 2 puts the content at −50, so neighbouring children sit 100
                // apart.
                Assert.Equal(-50f, rt.anchoredPosition.x);
                Scene.Mouse(640, 360);
                Scene.Mouse(640, 360, true);
                Scene.Mouse(710, 360);
                // The drag moves the content from −50 by 70 to about 20; child 1 at 50 is 30 away
                // and child 2 at −50 is 70 away, so it snaps to 1.
                Scene.Mouse(710, 360, false);
                Scene.Frames(5);
                Assert.Equal(new[] { 1 }, centred);
                Assert.Equal(50f, rt.anchoredPosition.x);

                // The flag makes the next frame rescale each item's icon from the curve and its
                // SizeBase.
                snap._bChangeUI = true;
                Scene.Frames(1);
                Assert.Equal(0.8f, rt.GetChild(0).GetChild(0).localScale.x, 3);
                Assert.Equal(0.53f, rt.GetChild(2).GetChild(0).localScale.x, 3);
            }
        }

        [Fact]
        public void DropDownListsLocalizedValuesAndReportsTheChosenOne()
        {
            using (new TestHost())
            {
                var keys = new List<string> { "app_ok_btn", "app_cancel_btn", "file_tip_title" };
                var drop = Scene.Place<DropDownControl>("Drop", d =>
                {
                    d._Values = keys;
                    // The template's own _Parent object is destroyed and replaced by the control
                    // itself before Awake, so items report back to it.
                    var template = d._ItemPrefab.AddComponent<DropDownItemButton>();
                    UnityEngine.Object.DestroyImmediate(template._Parent.gameObject);
                    template._Parent = d;
                });
                var changes = new List<int>();
                drop._onDropDownValueChanged.AddListener(changes.Add);
                // Items are searched including inactive ones because the list starts hidden.
                DropDownItemButton[] items = drop._Content.GetComponentsInChildren<DropDownItemButton>(true);
                Assert.Equal(keys.Select(Scene.Text), items.Select(i => i._Text.text));
                Assert.Equal(Scene.Text("app_ok_btn"), drop._Text.text);
                // The selected first item shows its on sprite and the others their off sprites.
                Assert.Same(drop._OnImages[0], items[0]._Image.sprite);
                Assert.Same(drop._OffImages[1], items[1]._Image.sprite);
                Assert.False(drop._Content.gameObject.activeSelf);
                drop._DropDownToggle.isOn = true;
                Assert.True(drop._Content.gameObject.activeSelf);
                // Clicking item 2 reports index 2, updates the text and image, swaps the sprites
                // and closes the list.
                items[2]._Button.onClick.Invoke();
                Assert.Equal(new[] { 2 }, changes);
                Assert.Equal(Scene.Text("file_tip_title"), drop._Text.text);
                Assert.Same(drop._OnImages[2], drop._Image.sprite);
                Assert.Same(drop._OffImages[0], items[0]._Image.sprite);
                Assert.False(drop._DropDownToggle.isOn);
                Assert.False(drop._Content.gameObject.activeSelf);
            }
        }
    }
}
