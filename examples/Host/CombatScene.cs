// Scene 4, the combat, built as its scene file would be: the UI controllers (CombatController with its HUD prefabs,
// the inventory, the tooltips), the board (CellGrid with the hexes FLHexGridGenerator lays out, the players, the
// unit generators with the hero placed beforehand, the obstacle generator), the world camera, the background, the VFX
// library and the scene's other managers. Also the host's view of the board (Board) and its mouse over the hexes (Hex).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Com.LuisPedroFonseca.ProCamera2D;
using LorroRa.Story;
using LorroRa.Story.Combat;
using LorroRa.Story.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa.Host
{
    public static class CombatScene
    {
        /// <summary>The board's size, as the scene's FLHexGridGenerator has it (the game's code assumes 7 x 4).</summary>
        public const int Width = 7;
        public const int Height = 4;

        /// <summary>The turn slots under PlayersParent: the hero, two summons, then the enemies and their summons.</summary>
        private const int HumanSlots = 3;
        private const int AiSlots = 6;

        /// <summary>Where the hero stands in the scene before the CustomUnitGenerator puts it on the nearest hex.</summary>
        private static readonly Vector2 HeroHex = new Vector2(5, 1);

        /// <summary>The names of the skill bar's slots, left to right (SkillBarView's SLOT_* order), after the methods their
        /// buttons call; the hero's own skills follow.</summary>
        private static readonly string[] SlotNames = { "NormalAttack", "Defend", "Disengage", "ConsumeItem", "WeaponSwap" };
        private const int SkillSlots = 12;

        /// <summary>The VFX of the library (VFXManager.VFXLibrary) by id; the projectiles fly (ProjectileView).</summary>
        private static readonly string[] Effects =
        {
            "AdrenalienRush", "Armor", "ArrowImpact", "BloodExplosion", "BloodSplat", "BloodSplatHead", "Circle", "CleansingFlame",
            "CurseBuff", "Death", "DefenceCrack", "Disengage", "FireballExplosion", "Flee", "FrostExplosion", "GreenAura",
            "GreenBuff", "Lightning", "LiquidExplosionWater", "MagicCharge", "MusicalNotes", "MusicalNotesBad", "Nova",
            "OilExplosion", "OpportunityAttack", "PoisonExplosion", "PurpleShield", "ShadowExplosion", "Shield", "Slash",
            "Smoke", "SpinRed", "StarsExplosion", "Stunned", "TrailingLight", "YellowAura", "YellowBuff", "YellowShield",
            "Heal", "Poison", "Punch", "Bite", "Claw", "sword", "dagger"
        };
        private static readonly string[] Projectiles = { "PoisonMissle", "FrostMissile", "FireballMissile", "OilMissle", "arrows" };

        public static void Register()
        {
            Engine.RegisterScene(4, "Combat", Build);

            Wiring.Assets["HeroUnit.trapTerrain"] = "Data/Terrain/trap";
            Wiring.Assets["HeroUnit.oilTerrain"] = "Data/Terrain/oil";
            Wiring.Assets["HeroUnit.wildBearData"] = "Data/CombatAllies/wild_bear";
            Wiring.Assets["CombatUnit.unarmedAttackData"] = "Data/CombatUnarmedAttack";

            // The hexagon: its sprite lies on the board's plane, with the highlighter that shows its state
            Chain(Wiring.Compose, typeof(CombatHexagon), c =>
            {
                c.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                c.gameObject.AddComponent<SpriteRenderer>().sprite = Blank("hexagon");
                Wiring.Wire(Child<HexHighlighter>(c, "Highlighter"));
            });
            // A unit: its figure and the highlighter of the hex it stands on
            Chain(Wiring.Compose, typeof(CombatUnit), c =>
            {
                CombatUnit unit = (CombatUnit)c;
                unit.unitHighlighter = Child<UnitHighlighter>(c, "Figure");
                unit.hexHighlighter = Child<HexHighlighter>(c, "HexHighlighter");
                Wiring.Wire(unit.unitHighlighter);
                Wiring.Wire(unit.hexHighlighter);
            });
            Chain(Wiring.Compose, typeof(HexHighlighter), c =>
            {
                HexHighlighter highlighter = (HexHighlighter)c;
                c.gameObject.AddComponent<SpriteRenderer>();
                highlighter.hexSprites = Enumerable.Range(0, 9).Select(i => Blank("hex" + i)).ToArray();
            });
            Chain(Wiring.Compose, typeof(UnitHighlighter), c =>
            {
                SpriteRenderer figure = Ensure<SpriteRenderer>(c);
                figure.sprite = figure.sprite ?? Blank("figure");
            });
            Chain(Wiring.Compose, typeof(CharacterFigure), c =>
            {
                CharacterFigure figure = (CharacterFigure)c;
                figure.head = Child<CharacterVisual>(c, "head");
                figure.item = Child<CharacterVisual>(c, "item");
                figure.clothing = Child<CharacterVisual>(c, "clothing");
                figure.prop = Child<CharacterVisual>(c, "prop");
                foreach (CharacterVisual visual in new[] { figure.head, figure.item, figure.clothing, figure.prop })
                {
                    Wiring.Wire(visual);
                }
            });

            // The skill bar: the five common slots and the hero's skills, each with its icon, states and overlay button;
            // the consumable bar opens above it
            Chain(Wiring.Compose, typeof(SkillBarView), c =>
            {
                for (int i = 0; i < SkillSlots; i++)
                {
                    SkillBar(c, i);
                }
                GameObject bar = new GameObject("ConsumableBar");
                bar.transform.SetParent(c.transform, false);
                bar.AddComponent<CanvasGroup>();
                Wiring.Add(bar, typeof(ConsumableBarView));
                Wiring.Add(bar, typeof(ConsumableBarDialogueView));
                for (int i = 0; i < 6; i++)
                {
                    ConsumableItemSlotView slot = Child<ConsumableItemSlotView>(bar.GetComponent<ConsumableBarView>(), "Consumable" + (i + 1));
                    Wiring.Wire(slot);
                    Child<Text>(slot, "Label").transform.SetAsFirstSibling();
                    slot.gameObject.AddComponent<ItemSlotLabel>();
                }
                Wiring.Wire(bar.GetComponent<ConsumableBarView>());
                Wiring.Wire(bar.GetComponent<ConsumableBarDialogueView>());
            });
            Chain(Wiring.After, typeof(CombatLogView), c => Scenes.Get<GameObject>(c, "combatLogEntryPrefab").AddComponent<Text>());
            Chain(Wiring.Compose, typeof(TooltipActionPointsView), c => Ensure<CanvasGroup>(c));
            Chain(Wiring.Compose, typeof(TurnOrderEntryView), c => Ensure<CanvasGroup>(c));
            Chain(Wiring.Compose, typeof(ActiveTurnIconView), c => Ensure<CanvasGroup>(c));
            Chain(Wiring.Compose, typeof(MiniFrameView), c =>
            {
                Ensure<CanvasGroup>(c);
                Ensure<LayoutElement>(c);
            });
            Chain(Wiring.Compose, typeof(TooltipSmall), c => Ensure<LayoutElement>(c));
            Chain(Wiring.Compose, typeof(CombatAnnouncementView), c =>
            {
                Ensure<Animator>(c);
                Ensure<CanvasGroup>(c);
                c.gameObject.AddComponent<CombatAnnouncementClips>();
            });
            Chain(Wiring.Compose, typeof(JoystickButton), c =>
            {
                if (c.GetComponentInChildren<Text>() == null)
                {
                    c.gameObject.AddComponent<Image>();
                    Child<Text>(c, "Label");
                }
            });
            Chain(Wiring.Compose, typeof(CombatFrameView), c => Wiring.Wire(Child<ActionPointsView>(c, "ActionPoints")));
            Chain(Wiring.After, typeof(CombatControlPanelView), c =>
            {
                // the combat panel holds the sheet, the spells and the menu (forfeit); the story's other buttons are not on it
                foreach (string button in new[] { "showText", "quests", "help", "ships", "notes", "bestiary" })
                {
                    Scenes.Get<Button>(c, button).gameObject.SetActive(false);
                }
            });
            // The spells window (the sheet of known and memorized skills) that opens in combat too: its entry prefab with the
            // skill's icon and error mark, its category label
            Chain(Wiring.Compose, typeof(SpellsView), c => ((SpellsView)c).spellEntry = ((SpellsView)c).spellEntry ?? Wiring.Prefab<SpellEntryView>());
            Chain(Wiring.After, typeof(SpellsView), c =>
            {
                GameObject label = ((SpellsView)c).expertiseLabel;
                if (label.GetComponent<Text>() == null)
                {
                    label.AddComponent<Text>();
                }
            });
            Chain(Wiring.Compose, typeof(SpellEntryView), c =>
            {
                if (c.GetComponentInChildren<SkillView>(true) == null)
                {
                    Child<SkillView>(c, "Icon");
                }
                if (c.GetComponentInChildren<SkillErrorView>(true) == null)
                {
                    Child<SkillErrorView>(c, "Error");
                }
            });
            Chain(Wiring.After, typeof(SpellEntryView), c =>
            {
                Button add = ((SpellEntryView)c).addButton;
                if (add.GetComponent<InfoTextView>() == null)
                {
                    add.gameObject.AddComponent<InfoTextView>();
                }
            });
            Chain(Wiring.Compose, typeof(TutorialArrowView), c => Ensure<CanvasGroup>(c));
            Chain(Wiring.Compose, typeof(GamepadController), c => c.gameObject.AddComponent<SpriteRenderer>().sprite = Blank("cursor"));
            Chain(Wiring.Compose, typeof(VFXManager), c =>
            {
                VFXManager vfx = (VFXManager)c;
                vfx.VFXLibrary = new List<VFXView>();
                foreach (string id in Effects.Concat(Projectiles))
                {
                    GameObject effect = new GameObject(id);
                    effect.transform.SetParent(Wiring.Prefab(typeof(Transform)).transform, false);
                    VFXParticlesView view = effect.AddComponent<VFXParticlesView>();
                    view.id = id;
                    if (Projectiles.Contains(id))
                    {
                        effect.AddComponent<ProjectileView>();
                    }
                    else
                    {
                        view.destroyAfterTime = 1f;
                    }
                    vfx.VFXLibrary.Add(view);
                }
            });
        }

        private static void Build()
        {
            // Created in the order the scene's scripts wake up and start in: the world, the managers and the UI controllers
            // (the hero, the HUD and CombatController read them as they wake), then the board and the HUD the scene holds
            GameObject canvas = new GameObject("UICanvas");
            canvas.tag = "UICanvas";
            canvas.AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The world: the camera that shakes on a critical hit, the background and its light
            GameObject cameraObject = new GameObject("World Camera");
            cameraObject.tag = "MainCamera";
            Camera camera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<ProCamera2D>();
            cameraObject.AddComponent<ProCamera2DShake>();
            SpriteRenderer battleground = new GameObject("Battleground").AddComponent<SpriteRenderer>();
            BackgroundLightView light = Root<BackgroundLightView>("BattlegroundLight");
            light.gameObject.AddComponent<SpriteRenderer>();
            light.gameObject.AddComponent<Animator>();
            GamepadController gamepad = Root<GamepadController>("GamepadCursor");

            BestiaryController bestiary = Root<BestiaryController>("BestiaryController");
            VFXManager vfx = Root<VFXManager>("VFXManager");
            FrameHelper frames = Root<FrameHelper>("FrameHelper");
            CanvasPositionHelper positions = Root<CanvasPositionHelper>("CanvasPositionHelper");
            positions.UICanvas = canvas.GetComponent<Canvas>();
            CharacterController character = Root<CharacterController>("CharacterController");
            SoundTrackController soundTrack = Root<SoundTrackController>("SoundTrackController");
            soundTrack.soundTrack = Scenes.Tracks("Battle", "Spirit");

            // The object tagged UIControllers: the combat's UIController and the controllers that share its object
            GameObject controllers = new GameObject("UIControllers");
            controllers.tag = "UIControllers";
            controllers.AddComponent<SceneTransitionController>();
            controllers.AddComponent<ModalController>();
            InventoryController inventory = controllers.AddComponent<InventoryController>();
            CombatController combat = controllers.AddComponent<CombatController>();
            TooltipController tooltips = controllers.AddComponent<TooltipController>();
            Scenes.Set(combat, "UICanvas", canvas.transform);
            combat.worldCamera = camera;
            combat.battleground = battleground;
            combat.battlegroundLight = light;
            combat.GamepadController = gamepad;

            BuildBoard();

            // The HUD the scene holds (CombatController instantiates the rest from its prefabs)
            AlliesFrameView allies = Child<AlliesFrameView>(canvas.transform, "AlliesFrames");
            allies.allyFrameView = Wiring.Prefab<MiniFrameView>();
            EnemyFramesView enemies = Child<EnemyFramesView>(canvas.transform, "EnemyFrames");

            foreach (Component c in new Component[] { bestiary, vfx, frames, positions, character, soundTrack,
                controllers.GetComponent<SceneTransitionController>(), controllers.GetComponent<ModalController>(), inventory, combat, tooltips,
                light, gamepad, allies, enemies })
            {
                Wiring.Wire(c);
            }
            hovered = null;
            hoveredCell = null;
        }

        /// <summary>The CellGrid object: the hexes FLHexGridGenerator laid out in the editor, the players, the units placed
        /// beforehand (the hero) and the generators. Its cells and units lie in parents turned to face the camera.</summary>
        private static void BuildBoard()
        {
            GameObject board = new GameObject("CellGrid");
            CellGrid grid = board.AddComponent<CellGrid>();
            Transform cells = new GameObject("Cells").transform;
            cells.SetParent(board.transform, false);
            Transform units = new GameObject("Units").transform;
            units.SetParent(board.transform, false);

            FLHexGridGenerator generator = board.AddComponent<FLHexGridGenerator>();
            generator.HexagonPrefab = Wiring.Prefab<CombatHexagon>().gameObject;
            generator.Width = Width;
            generator.Height = Height;
            generator.CellsParent = cells;
            generator.GenerateGrid();
            // the board is laid out on the generator's XZ plane; the scene turns it to face the camera
            cells.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            units.localRotation = Quaternion.Euler(-90f, 0f, 0f);

            Transform players = new GameObject("Players").transform;
            players.SetParent(board.transform, false);
            grid.PlayersParent = players;
            for (int i = 0; i < HumanSlots + AiSlots; i++)
            {
                GameObject slot = new GameObject("Player" + i);
                slot.transform.SetParent(players, false);
                Player player = i < HumanSlots ? (Player)slot.AddComponent<HumanPlayer>() : slot.AddComponent<NaiveAiPlayer>();
                player.PlayerNumber = i;
            }

            FLUnitGenerator unitGenerator = board.AddComponent<FLUnitGenerator>();
            unitGenerator.UnitsParent = units;
            unitGenerator.EnemyPrefab = Wiring.Prefab<EnemyUnit>().gameObject;
            unitGenerator.AllyPrefab = Wiring.Prefab<AllyUnit>().gameObject;
            board.AddComponent<CustomUnitGenerator>().UnitsParent = units;

            HeroUnit hero = (HeroUnit)Wiring.Add(new GameObject("Hero"), typeof(HeroUnit));
            hero.transform.SetParent(units, false);
            hero.transform.position = grid.transform.Find("Cells").GetComponentsInChildren<Cell>().First(c => c.OffsetCoord == HeroHex).transform.position;
            Wiring.Wire(hero);

            FLRandomObstacleGenerator obstacles = board.AddComponent<FLRandomObstacleGenerator>();
            obstacles.CellGrid = grid;
            obstacles.ObstaclesParent = Child<Transform>(units, "Obstacles");
            obstacles.TerrainModifierParent = Child<Transform>(units, "TerrainModifiers");
            obstacles.ObstaclePrefab = Prop("Obstacle");
            obstacles.TerrainPrefab = Prop("Terrain");
        }

        /// <summary>A prop prefab (obstacle, terrain): its sprite and its view.</summary>
        private static GameObject Prop(string name)
        {
            GameObject prop = new GameObject(name);
            prop.transform.SetParent(Wiring.Prefab(typeof(Transform)).transform, false);
            prop.AddComponent<SpriteRenderer>();
            Wiring.Wire(Wiring.Add(prop, typeof(TerrainPropView)));
            return prop;
        }

        /// <summary>A slot of the skill bar prefab: the slot (with its joystick selectable), the skill's icon and border,
        /// the active and error marks, the cooldown, the tooltip and the overlay button that the player clicks.</summary>
        private static void SkillBar(Component bar, int index)
        {
            string name = index < SlotNames.Length ? SlotNames[index] : "Skill" + (index - SlotNames.Length + 1);
            GameObject slot = new GameObject(name);
            slot.transform.SetParent(bar.transform, false);
            SkillView icon = Child<SkillView>(slot.transform, "Icon");
            Ensure<Image>(icon);
            if (icon.GetComponentsInChildren<Image>().Length < 2)
            {
                Child<Image>(icon, "Border");
            }
            Child<SkillActiveView>(slot.transform, "Active");
            Child<SkillErrorView>(slot.transform, "Error");
            Child<CooldownView>(slot.transform, "Cooldown").gameObject.AddComponent<Image>();
            Selectable selectable = Child<UISelectable>(slot.transform, "Selectable").gameObject.AddComponent<Selectable>();
            if (index > 0)
            {
                // the slots' left and right links along the bar
                Selectable left = bar.transform.GetChild(slot.transform.GetSiblingIndex() - 1).Find("Selectable").GetComponent<Selectable>();
                Navigation navigation = selectable.navigation;
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnLeft = left;
                selectable.navigation = navigation;
                navigation = left.navigation;
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnRight = selectable;
                left.navigation = navigation;
            }
            TooltipHelper tooltip = Child<TooltipHelper>(slot.transform, "Tooltip");
            if (index == 0)
            {
                tooltip.gameObject.AddComponent<InfoTextView>();
            }
            SkillSlotOverlayView overlay = Child<SkillSlotOverlayView>(slot.transform, name);
            Button button = overlay.gameObject.AddComponent<Button>();
            Child<Text>(overlay.transform, "Label");
            SkillSlotButton call = overlay.gameObject.AddComponent<SkillSlotButton>();
            call.skillBar = (SkillBarView)bar;
            call.index = index;
            button.onClick.AddPersistentListener(call, "OnClick");
            slot.AddComponent<ItemSlotSelect>();
            slot.AddComponent<SkillBarSlotView>();
        }

        private static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>The component the prefab holds on the object (added unless another scene's builder gave it already).</summary>
        private static T Ensure<T>(Component c) where T : Component
        {
            return c.GetComponent<T>() ?? c.gameObject.AddComponent<T>();
        }

        /// <summary>A root object of the scene with the component (and what Wiring.Compose gives that type).</summary>
        private static T Root<T>(string name) where T : Component
        {
            return (T)Wiring.Add(new GameObject(name), typeof(T));
        }

        /// <summary>A child object with the component (and what the prefab of that type holds besides, Wiring.Compose).</summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return (T)Wiring.Add(go, typeof(T));
        }

        /// <summary>Adds to what a prefab of this type holds, after what another scene's builder gave it.</summary>
        private static void Chain(Dictionary<Type, Action<Component>> hooks, Type type, Action<Component> hook)
        {
            hooks.TryGetValue(type, out Action<Component> before);
            hooks[type] = before == null ? hook : c => { before(c); hook(c); };
        }

        // ---- the host's mouse over the board, and its view of it -------------------------------------------------------

        private static MonoBehaviour hovered;
        private static Cell hoveredCell;

        /// <summary>Moves the mouse over the hex at offset coordinates "X Y" (onto the unit standing there, whose figure is in
        /// front of the hex) and clicks unless only hovering; returns what went wrong, or null.</summary>
        public static string Hex(string arg, bool click)
        {
            CellGrid grid = UnityEngine.Object.FindObjectOfType<CellGrid>();
            string[] xy = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (grid == null || grid.Cells == null)
            {
                return "no battle board\n";
            }
            if (xy.Length != 2 || !int.TryParse(xy[0], out int x) || !int.TryParse(xy[1], out int y) || grid.GetCellByCoordinates(x, y) == null)
            {
                return "no hex " + arg + " (X from 0 to " + (Width - 1) + ", Y from 0 to " + (Height - 1) + ")\n";
            }
            Cell cell = grid.GetCellByCoordinates(x, y);
            MonoBehaviour target = (MonoBehaviour)grid.Units.FirstOrDefault(u => u != null && u.Cell == cell) ?? cell;
            if (target != hovered || cell != hoveredCell)
            {
                // the mouse leaves what it was over (a unit that walked away from under it included)
                if (hovered != null)
                {
                    Send(hovered, "OnMouseExit");
                }
                hovered = target;
                hoveredCell = cell;
                Send(target, "OnMouseEnter");
            }
            if (click)
            {
                Send(target, "OnMouseDown");
            }
            return null;
        }

        private static void Send(MonoBehaviour target, string message)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    return;
                }
            }
        }

        /// <summary>The board as drawn: the turn order, the hexes row by row (each shifted row half a hex to the right, as on
        /// screen; the hexes' X runs from 6 on the left to 0 on the right) with the units, props and highlights, then the
        /// units' state. Empty outside combat.</summary>
        public static string Board()
        {
            CellGrid grid = UnityEngine.Object.FindObjectOfType<CellGrid>();
            if (grid == null || grid.Cells == null || grid.Units == null)
            {
                return "";
            }
            StringBuilder board = new StringBuilder();
            TurnOrderView turnOrder = UnityEngine.Object.FindObjectOfType<TurnOrderView>();
            if (turnOrder != null)
            {
                board.Append("Tour :");
                foreach (TurnOrderEntryView entry in turnOrder.unitPortraits.Where(e => e != null && e.CombatUnit != null))
                {
                    board.Append(entry.PlayerNumber == grid.CurrentPlayerNumber ? " >" : "  ").Append(entry.CombatUnit.Label);
                }
                board.AppendLine();
            }
            for (int y = 0; y < Height; y++)
            {
                board.Append(y % 2 == 0 ? "    " : "");
                for (int x = Width - 1; x >= 0; x--)
                {
                    board.Append(HexText(grid, grid.GetCellByCoordinates(x, y)));
                }
                board.AppendLine();
            }
            board.AppendLine("(* accessible  + chemin  o sous le curseur (souris ou manette)  ! à portée d'attaque  : à portée du sort  @ cible  # obstacle  ^ piège  ~ huile)");
            foreach (Unit unit in grid.Units.Where(u => u != null))
            {
                CombatUnit combatUnit = unit as CombatUnit;
                board.Append(unit.PlayerNumber == grid.CurrentPlayerNumber ? "> " : "  ")
                    .Append(combatUnit != null ? combatUnit.Label : unit.name)
                    .Append(" ").Append(unit.Cell.OffsetCoord.x).Append(",").Append(unit.Cell.OffsetCoord.y)
                    .Append("  PV ").Append(unit.HitPoints).Append("/").Append(unit.TotalHitPoints)
                    .Append("  PA ").Append(unit.ActionPoints).Append("/").Append(unit.TotalActionPoints);
                if (unit.Buffs.Count > 0)
                {
                    board.Append("  [").Append(string.Join(", ", unit.Buffs.Select(b => b.GetType().Name.Replace("HeroBuff", "").Replace("Buff", "") + " " + b.Duration))).Append("]");
                }
                board.AppendLine();
            }
            return board.ToString();
        }

        private static string HexText(CellGrid grid, Cell cell)
        {
            Unit unit = grid.Units.FirstOrDefault(u => u != null && u.Cell == cell);
            CombatHexagon hexagon = cell.GetComponent<CombatHexagon>();
            string content = cell.OffsetCoord.x + "," + cell.OffsetCoord.y;
            if (unit != null)
            {
                string label = unit is CombatUnit combatUnit ? combatUnit.Label : unit.name;
                content = label.Length > 6 ? label.Substring(0, 6) : label;
            }
            else if (hexagon.Obstacle != null)
            {
                content = "#" + content;
            }
            else if (hexagon.IsTrapped)
            {
                content = "^" + content;
            }
            else if (hexagon.IsOilled)
            {
                content = "~" + content;
            }
            string mark = " ";
            if (hexagon.Highlighter != null && hexagon.Highlighter.GetComponent<SpriteRenderer>().sprite != null)
            {
                switch (Array.IndexOf(hexagon.Highlighter.hexSprites, hexagon.Highlighter.GetComponent<SpriteRenderer>().sprite))
                {
                    case 1: mark = "!"; break;
                    case 3: mark = "*"; break;
                    case 4: mark = "+"; break;
                    case 5: mark = "@"; break;
                    case 6: mark = ":"; break;
                    case 8: mark = "o"; break;
                }
            }
            if (CombatController.Instance != null && CombatController.Instance.IsGamepadCursorActive()
                && CombatController.Instance.GetGamepadCursorPosition() == cell.transform.position)
            {
                mark = "o";
            }
            return ("[" + content + mark + "]").PadRight(9);
        }
    }

    /// <summary>Shows a slot's item icon as the item's name, the text stand-in for the picture.</summary>
    public class ItemSlotLabel : MonoBehaviour
    {
        private void LateUpdate()
        {
            ItemSlotView slot = GetComponent<ItemSlotView>();
            transform.Find("Label").GetComponent<Text>().text = slot.Item == null ? "" : slot.Item.name;
        }
    }

    /// <summary>Stands in for the combat announcement's animator clips: "play" shows the COMBAT title for two seconds and
    /// fades it out; "playVictory" and "playDefeat" show the title with the continue button.</summary>
    public class CombatAnnouncementClips : MonoBehaviour
    {
        private string clip = "";
        private float since;

        private void Update()
        {
            CombatAnnouncementView view = GetComponent<CombatAnnouncementView>();
            string current = GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name ?? "";
            if (current != clip)
            {
                clip = current;
                since = Time.time;
            }
            bool isEnd = clip == "playVictory" || clip == "playDefeat";
            GetComponent<CanvasGroup>().alpha = isEnd || clip == "play" && Time.time - since < 2f ? 1f : 0f;
            view.continueBtn.gameObject.SetActive(isEnd);
        }
    }

    /// <summary>Stands in for the persistent call with an int argument that the skill bar prefab's slot buttons hold in the
    /// inspector: SkillBarView.OnNormalAttackButtonClick, OnConsumeItemButtonClick, OnWeaponSwapButtonClick or
    /// OnSkillSlotButtonClick(index). It also shows the slot's icon as its skill's name, the text stand-in for the picture.</summary>
    public class SkillSlotButton : MonoBehaviour
    {
        public SkillBarView skillBar;
        public int index;

        public void OnClick()
        {
            switch (index)
            {
                case 0:
                    skillBar.OnNormalAttackButtonClick();
                    break;
                case 3:
                    skillBar.OnConsumeItemButtonClick();
                    break;
                case 4:
                    skillBar.OnWeaponSwapButtonClick();
                    break;
                default:
                    skillBar.OnSkillSlotButtonClick(index);
                    break;
            }
        }

        private void LateUpdate()
        {
            SkillView icon = transform.parent.GetComponentInChildren<SkillView>();
            Text label = GetComponentInChildren<Text>();
            if (icon == null || label == null)
            {
                return;
            }
            SkillBarSlotView slot = transform.parent.GetComponent<SkillBarSlotView>();
            string text = icon.Skill != null ? icon.Skill.name + " (" + icon.Skill.AP + " PA)" : "";
            if (icon.Skill != null && slot != null && slot.IsInCooldown())
            {
                text += " (recharge)";
            }
            if (icon.Skill != null && slot != null && slot.IsSlotError())
            {
                text += " (indisponible)";
            }
            label.text = text;
        }
    }
}
