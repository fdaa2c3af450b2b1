using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene that the game loads from the project's own components, as the missing Unity
/// scenes and prefabs did: every script on its own active object under "Canvas", and every public
/// field that a script leaves null filled with a plain object carrying the UI parts the scripts read.
/// No layout, positions, sizes or art.
/// </summary>
public static class Scenes {
    static readonly Assembly game = typeof(GameMain).Assembly;

    /// <summary>Where the field's name does not name the component that a prefab's copies carry.</summary>
    static readonly Dictionary<string, Type[]> prefabParts = new Dictionary<string, Type[]> {
        { "BattleMain.prefabFloorBlock", new[] { typeof(FloorBlock), typeof(FloorShowHide), typeof(MonsterAnimator), typeof(Collider) } },
        { "BattleMain.prefabLootSprite", new[] { typeof(LootItemSprite) } },
        { "DialogBlackMarket.prefabItem", new[] { typeof(DialogBlackMarketItem) } },
        { "DialogChangeEquipment.prefabEquipmentDetailItem", new[] { typeof(DialogSelectEquipmentDetailItem) } },
        { "DialogFormTeam.prefabHeroDetail", new[] { typeof(HeroInfoCtrl) } },
        { "DialogGain.prefabItem", new[] { typeof(ItemSummaryCtrl) } },
        { "DialogMajorItem.prefabSkill", new[] { typeof(SkillCtrl) } },
        { "DialogMajorItem.prefabWord", new[] { typeof(WordCtrl) } },
        { "DialogMajorStore.prefabMajor", new[] { typeof(DialogMajorItem) } },
        { "DialogQuest.prefabQuestItem", new[] { typeof(DialogQuestItem) } },
        { "DialogSelectEquipmentDetailItem.prefabWord", new[] { typeof(WordCtrl) } },
        { "DialogSelectEquipmentDetailItem.prefabSkill", new[] { typeof(SkillCtrl) } },
        { "DialogSelectEquipmentDetailItem.prefabItemCtrl", new[] { typeof(ItemResCtrl) } },
        { "DialogSelectProduceNum.prefabResItem", new[] { typeof(ItemResCtrl) } },
        { "DialogStorage.prefabItemCtrl", new[] { typeof(ItemIconNumCtrl) } },
        { "HeroInfoCtrl.prefabEquipSlot", new[] { typeof(EquipmentSlotCtrl) } },
    };

    /// <summary>Components that a scene object of that field carries beside the UI parts.</summary>
    static readonly Dictionary<string, Type[]> fieldParts = new Dictionary<string, Type[]> {
        { "OpenMain.gos0", new[] { typeof(OpenSceneItemAnimation) } },
        { "BattleMain.goBackground", new[] { typeof(BattleBackground) } },
        { "TeamContainer.goTeamBuffContainer", new[] { typeof(BuffContainer) } },
        { "HeroSpanCtrl.goMpSlider", new[] { typeof(ActiveSliderControler) } },
        { "DialogHeroDetail.goHeroInfo", new[] { typeof(HeroInfoCtrl) } },
        { "TeamContainer.goTextWarning", new Type[0] },
        { "DialogBlackMarketItem.goTextNum", new[] { typeof(Outline) } },
        { "WorkLineItem.goSlider", new[] { typeof(ActiveSliderControler) } },
        { "StageButton.goSlider", new[] { typeof(ActiveSliderControler) } },
        { "DialogFormTeam.goTeamContainer", new Type[0] },
        { "DialogChangeEquipment.goEquipOrigin", new[] { typeof(DialogSelectEquipmentDetailItem) } },
        { "ItemIconNumPriceCtrl.goSlider", new[] { typeof(ActiveSliderControler) } },
        { "DialogStorage.goEquipmentInfo", new[] { typeof(DialogSelectEquipmentDetailItem) } },
    };

    /// <summary>The method that a script's scroll view calls back (its ScrollRect's onValueChanged, wired in the scene).</summary>
    static readonly Dictionary<Type, string> scrollHandlers = new Dictionary<Type, string> {
        { typeof(DialogShop), "OnScrollValueChange" },
        { typeof(DialogSelectEquipmentDetail), "ScrollValueChange" },
    };

    /// <summary>Fields that a prefab leaves empty for its script to set.</summary>
    static readonly HashSet<string> emptyFields = new HashSet<string> { "ItemIconNumPriceCtrl.spriteItem", "FloorBlock.goEnemyValueUI" };

    /// <summary>Components that a scene object carries by the pattern of its field's name.</summary>
    static readonly Dictionary<string, Type> nameParts = new Dictionary<string, Type> {
        { "^goForm(?!UpgradeContent)", typeof(FormContent) },
        { "^goBuildingBaseBar", typeof(BuildingBaseBar) },
        { "Lines$", typeof(WorkLineGroup) },
        { "^goSlider$", typeof(Slider) },
        { "^goSlider.", typeof(ActiveSliderControler) },
        { "^goProcessBar$", typeof(ActiveSliderControler) },
    };

    /// <summary>The lengths that the scripts index; other arrays get one for each rarity.</summary>
    static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int> {
        { "OpenMain.gos0", 18 },
    };

    /// <summary>Plain children that a script indexes on the object of that field.</summary>
    static readonly Dictionary<string, int> childCounts = new Dictionary<string, int> {
        { "DialogSelectStage.goButtons", 6 },
        { "DialogFormTeam.goTeamContainer", 4 },
        { "TeamContainer.goHeroContainer", 4 },
    };

    /// <summary>The script that each of those children carries.</summary>
    static readonly Dictionary<string, Type> childScripts = new Dictionary<string, Type> {
        { "TeamContainer.goHeroContainer", typeof(HeroSpanCtrl) },
        { "DialogFormTeam.goTeamContainer", typeof(HeroImageCtrl) },
    };

    /// <summary>Where a field's object sits under its script; a step named after a UI component carries it.</summary>
    static readonly Dictionary<string, string> fieldPaths = new Dictionary<string, string> {
        { "DialogFormTeam.goHeroContainer", "ScrollRect/Viewport/Content" },
    };

    /// <summary>Fields that hold the same object as another field of their script.</summary>
    static readonly Dictionary<string, string> sameObjects = new Dictionary<string, string> {
        { "DialogFormTeam.goContainer", "goHeroContainer" },
    };

    /// <summary>Named children that a script finds by path on its own object.</summary>
    static readonly Dictionary<Type, string[]> childPaths = new Dictionary<Type, string[]> {
        { typeof(ActiveSliderControler), new[] { "border/container", "Text" } },
        { typeof(FloorBlock), new[] { "SpriteBg" } },
    };

    /// <summary>The town's buildings: the id each SpriteClicker opens, and its label.</summary>
    static readonly Dictionary<string, string> buildings = new Dictionary<string, string> {
        { "juyuan", "剧院" }, { "lvdian", "旅店" }, { "store", "商店" }, { "workshop", "研究工坊" }, { "mine", "资源区" }, { "zhiye", "职业工会" },
        { "blackmarket", "黑市" }, { "weapon", "武器铺" }, { "armor", "防具铺" }, { "jewelry", "首饰铺" }, { "grocery", "杂货铺" },
    };

    static readonly Type[] townDialogs = {
        typeof(DialogAlert), typeof(DialogBlackMarket), typeof(DialogChangeEquipment), typeof(DialogConfirm), typeof(DialogFactory),
        typeof(DialogFormTeam), typeof(DialogGain), typeof(DialogGuide), typeof(DialogHeroDetail), typeof(DialogJuyuan), typeof(DialogLvdian),
        typeof(DialogMajorStore), typeof(DialogMarket), typeof(DialogMine), typeof(DialogOption), typeof(DialogQuest), typeof(DialogQuestDetail),
        typeof(DialogSelect), typeof(DialogSelectEquipmentDetail), typeof(DialogSelectNumber), typeof(DialogSelectProduceNum),
        typeof(DialogSelectStage), typeof(DialogShop), typeof(DialogSpeedUp), typeof(DialogStorage), typeof(DialogUpgradeConfirm), typeof(DialogWorkshop),
    };

    static readonly Type[] battleDialogs = {
        typeof(DialogGameover), typeof(DialogMonsterDetail), typeof(DialogInteractionDialog), typeof(DialogTeamDetail), typeof(DialogHeroDetail),
        typeof(DialogGain), typeof(DialogConfirm), typeof(DialogAlert), typeof(DialogGuide),
    };

    public static void RegisterAll() {
        SceneManager.Register("OpenScene", () => { Camera(); Build(typeof(OpenMain)); });
        SceneManager.Register("MainScene", () => {
            Camera().AddComponent<CameraSwitch>();
            var canvas = Build(new[] { typeof(GameMain), typeof(PlayerGuide), typeof(QuestShining), typeof(ResourcesBar), typeof(UIAdapter),
                typeof(SoundHelper), typeof(HeroBg), typeof(ColorHelper) }.Concat(townDialogs).ToArray());
            int i = 0;
            foreach (var b in buildings) {
                var clicker = (SpriteClicker)Add(canvas, typeof(SpriteClicker), "building_" + b.Key);
                clicker.id = b.Key;
                clicker.buildingName = b.Value;
                // Each building stands on a spot of its own on the town map, three to a row, and is tapped through its collider.
                clicker.transform.position = new Vector3(i % 3 * 3 - 3, 6 - i++ / 3 * 3, 0);
                clicker.gameObject.AddComponent<Collider>();
            }
        });
        SceneManager.Register("BattleScene", () => {
            Camera();
            Build(new[] { typeof(BattleMain), typeof(TeamContainer), typeof(StageTargetList), typeof(LootList), typeof(CastSkillHint),
                typeof(TextWarning), typeof(SkillCastAnimator), typeof(SoundHelper), typeof(HeroBg), typeof(ColorHelper) }.Concat(battleDialogs).ToArray());
        });
        SceneManager.Register("WSTest", () => { Camera(); Build(typeof(WSMain)); });
    }

    static GameObject Camera() {
        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static GameObject Build(params Type[] scripts) {
        var canvas = new GameObject("Canvas");
        foreach (var t in scripts) Add(canvas, t, t.Name);
        return canvas;
    }

    static Component Add(GameObject parent, Type type, string name) {
        var go = Part(name);
        go.transform.SetParent(parent.transform, false);
        var c = Attach(go, type);
        if (scrollHandlers.TryGetValue(type, out var handler))
            go.AddComponent<ScrollView>().changed = (Action)Delegate.CreateDelegate(typeof(Action), c, handler);
        return c;
    }

    /// <summary>An object with the UI parts that the scripts read from such objects.</summary>
    static GameObject Part(string name, bool prefab = false) {
        var go = prefab ? Engine.NewPrefab(name) : new GameObject(name);
        go.AddComponent<Image>();
        go.AddComponent<Text>();
        go.AddComponent<Button>();
        go.AddComponent<SpriteRenderer>();
        if (name.StartsWith("button") || name.StartsWith("goButton")) {
            var label = new GameObject("Text");
            label.AddComponent<Text>();
            label.transform.SetParent(go.transform, false);
        }
        return go;
    }

    static Component Attach(GameObject go, Type type) {
        var c = go.GetComponent(type) ?? go.AddComponent(type);
        if (c is MonoBehaviour mb && type.Assembly == game) Fill(mb);
        return c;
    }

    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>Fills each public field of the script that is still null.</summary>
    public static void Fill(MonoBehaviour script) {
        var type = script.GetType();
        if (childPaths.TryGetValue(type, out var paths))
            foreach (var path in paths) Path(script.transform, path);
        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
            string key = f.DeclaringType.Name + "." + f.Name;
            if (f.GetValue(script) != null || emptyFields.Contains(key)) continue;
            var ft = f.FieldType;
            if (sameObjects.TryGetValue(key, out var same)) {
                f.SetValue(script, type.GetField(same).GetValue(script));
            } else if (ft == typeof(GameObject) && f.Name.StartsWith("prefab")) {
                if (!prefabs.TryGetValue(key, out var prefab)) {
                    prefab = Part(f.Name, true);
                    prefabs[key] = prefab;
                    foreach (var t in PrefabParts(key, f.Name)) Attach(prefab, t);
                }
                f.SetValue(script, prefab);
            } else if (ft == typeof(GameObject)) {
                f.SetValue(script, Child(script, f.Name, key));
            } else if (typeof(Component).IsAssignableFrom(ft)) {
                var go = Child(script, f.Name, key);
                f.SetValue(script, Attach(go, ft));
            } else if (ft == typeof(Sprite)) {
                f.SetValue(script, Blank());
            } else if (ft.IsArray) {
                var et = ft.GetElementType();
                int n = arrayLengths.TryGetValue(key, out var len) ? len : 6;
                var a = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++) {
                    if (et == typeof(Sprite)) a.SetValue(Blank(), i);
                    else if (et == typeof(Color)) a.SetValue(Color.white, i);
                    else if (et == typeof(GameObject)) a.SetValue(Child(script, f.Name + i, key), i);
                }
                f.SetValue(script, a);
            }
        }
    }

    /// <summary>The named child under the script's object; scripts on one object that name the same child share it.</summary>
    static GameObject Child(MonoBehaviour script, string name, string key) {
        var at = Path(script.transform, fieldPaths.TryGetValue(key, out var path) ? path : "");
        var shared = at.Find(name);
        if (shared != null) return shared.gameObject;
        var go = Part(name);
        go.transform.SetParent(at, false);
        for (int i = 0; childCounts.TryGetValue(key, out var count) && i < count; i++) {
            var kid = Part(name + i);
            kid.transform.SetParent(go.transform, false);
            kid.transform.SetSiblingIndex(i);
            if (childScripts.TryGetValue(key, out var kidType)) Attach(kid, kidType);
        }
        var named = game.GetType(name.StartsWith("go") ? name.Substring(2) : char.ToUpper(name[0]) + name.Substring(1));
        foreach (var rule in nameParts) if (named == null && Regex.IsMatch(name, rule.Key)) named = rule.Value;
        if (fieldParts.TryGetValue(key, out var parts))
            foreach (var t in parts) Attach(go, t);
        else if (named != null && typeof(Component).IsAssignableFrom(named))
            Attach(go, named);
        return go;
    }

    /// <summary>The object at the path under the root, made of plain parts where missing.</summary>
    static Transform Path(Transform at, string path) {
        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) {
            var next = at.Find(part);
            if (next == null) {
                next = Part(part).transform;
                next.SetParent(at, false);
                var ui = typeof(Image).Assembly.GetType("UnityEngine.UI." + part);
                if (ui != null) Attach(next.gameObject, ui);
            }
            at = next;
        }
        return at;
    }

    static IEnumerable<Type> PrefabParts(string key, string fieldName) {
        if (prefabParts.TryGetValue(key, out var parts)) return parts;
        var named = game.GetType(fieldName.Substring("prefab".Length));
        return named != null && typeof(Component).IsAssignableFrom(named) ? new[] { named } : new Type[0];
    }

    static Sprite Blank() { return new Sprite { name = "blank" }; }
}

/// <summary>
/// A scroll view's onValueChanged: Unity raises it after a frame's Updates when the content under
/// the view has moved or changed size; here, when the number of objects under the script's object
/// has changed.
/// </summary>
public class ScrollView : MonoBehaviour {
    public Action changed;
    int count = -1;

    void Update() {
        int n = Count(transform);
        if (n == count) return;
        count = n;
        changed();
    }

    static int Count(Transform t) {
        int n = t.childCount;
        for (int i = 0; i < t.childCount; i++) n += Count(t.GetChild(i));
        return n;
    }
}
