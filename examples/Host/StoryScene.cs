// Scene 3, the story, built as its scene file would be: the UI canvas, the object tagged UIControllers (StoryController
// with the controllers that share its object), the scene's managers, and the world (the map with its pins, the player's
// figure, the camera, the minimap). The prefabs the scene points to are composed below as their prefab files would be.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa.Host
{
    public static class StoryScene
    {
        public static void Register()
        {
            // Every selectable widget of the game's UI relays its selection through a UISelectable
            Compose<Selectable>(c => Add<UISelectable>(c));

            // The views whose fades and visibility live in a CanvasGroup on their own object
            foreach (Type type in new[] { typeof(AnnouncementView), typeof(ContextMenuView), typeof(TutorialArrowView),
                typeof(MiniAnnouncementView), typeof(JoystickView), typeof(SkipButtonView), typeof(StoryTextContainerView),
                typeof(UIOverlayView), typeof(TooltipView), typeof(MinimapView), typeof(ChoiceView), typeof(MerchantDialogueView),
                typeof(MerchantView), typeof(CargoView), typeof(MinimapSpriteView), typeof(MessageView) })
            {
                Wiring.Compose[type] = Chain(type, c => Add<CanvasGroup>(c));
            }

            // The character sheet: the sheet, the backpack and the equipment on one object, with their slots
            Compose<CharacterSheetView>(sheet =>
            {
                Slots<InventorySlotView>(sheet, "Backpack", BackpackSize);
                foreach (EquipmentType type in Enum.GetValues(typeof(EquipmentType)))
                {
                    EquipmentSlotView slot = Child<EquipmentSlotView>(sheet, type.ToString());
                    slot.equipmentType = type;
                    Wiring.Wire(slot);
                }
                Companion<BackpackView>(sheet);
                Companion<InventoryView>(sheet);
            });
            // its button to renounce the god (shown for a follower only) is the prefab's own
            After<CharacterSheetView>(sheet => Rewire(sheet, sheet.removeGodBtn, "OnRemoveButtonClick"));
            // The dialogues that mirror the backpack beside an inventory of their own, each on one object
            Compose<StashView>(c => Companion<StashBackpackView>(c));
            After<StashView>(stash =>
            {
                stash.stashInventories = new List<StashInventoryView> { Child<StashInventoryView>(stash, "Stash0"),
                    Child<StashInventoryView1>(stash, "Stash1"), Child<StashInventoryView2>(stash, "Stash2") };
                stash.stashInventories.ForEach(Wiring.Wire);
                stash.stashTabs = Enumerable.Range(0, 3).Select(i => Widget<Button>(stash, "StashTab" + i)).ToList();
            });
            Compose<FlaskView>(c => Companion<FlaskBackpackView>(c));
            Compose<TravellersBagView>(c => Companion<TravellersBagBackpackView>(c));
            Compose<ForgeView>(c => Companion<ForgeBackpackView>(c));
            Compose<MerchantDialogueView>(c =>
            {
                Companion<MerchantView>(c);
                Companion<MerchantBackpackView>(c);
            });
            foreach (Type mirror in new[] { typeof(StashBackpackView), typeof(MerchantBackpackView), typeof(ForgeBackpackView) })
            {
                Wiring.Compose[mirror] = Chain(mirror, c => Slots<InventorySlotView>(c, "Backpack", BackpackSize));
            }
            Compose<StashInventoryView>(c => Slots<StashSlotView>(c, "Slot", StashSize));

            // A slot's parts sit on the slot's own object
            Compose<ItemSlotView>(slot =>
            {
                // what the pad selects (hidden on an empty loot slot), the slot's own
                UISelectable select = Add<UISelectable>(Child<Selectable>(slot, "select"));
                foreach (Type part in new[] { typeof(ItemSlotIcon), typeof(ItemSlotItemBorder), typeof(ItemSlotOverlay), typeof(ItemSlotStacks),
                    typeof(ItemSlotHighlight), typeof(ItemSlotSelect), typeof(ItemSlotDisabled), typeof(LorroRa.Story.UI.TooltipHelper) })
                {
                    if (slot.GetComponent(part) == null)
                    {
                        Component made = Wiring.Add(slot.gameObject, part);
                        if (made is ItemSlotSelect)
                        {
                            Scenes.Set(made, "uiSelectable", select);
                        }
                        Wiring.Wire(made);
                    }
                }
                foreach (string part in new[] { "itemIcon", "borderType", "itemSlotOverlay", "amountText", "itemSlotHighlight", "itemSlotSelect", "itemSlotDisabled" })
                {
                    Scenes.Set(slot, part, slot.GetComponent(typeof(ItemSlotView).GetField(part, System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.NonPublic).FieldType));
                }
                if (!(slot is ConsumableItemSlotView))
                {
                    Child<ItemIconLabel>(slot, "item");
                }
            });

            // A scroll view's content; the story's scroll view and the world map's
            Compose<ScrollRect>(c => c.content = (RectTransform)Child<RectTransform>(c, "Content").transform);
            Compose<ScrollView>(c => Wiring.Add(c.gameObject, typeof(ScrollRect)));
            After<WorldmapView>(c =>
            {
                c.renderTextureWorld = new[] { new RenderTexture(2048, 1480, 0), new RenderTexture(3481, 2258, 0) };
                Add<WorldmapScrollRectView>(c.mapContainer);
                c.placeholderLocations = Enum.GetValues(typeof(WorldMapType)).Cast<WorldMapType>().Select(type =>
                {
                    WorldmapLocationPlaceholder place = Child<WorldmapLocationPlaceholder>(c.mapContainer.content, type.ToString());
                    place.type = type;
                    if (type <= WorldMapType.UTTAKU)
                    {
                        Child<Text>(place, "label").text = GamebookManager.Instance.GetLocationLabel(type.ToString().ToLowerInvariant());
                    }
                    return place;
                }).ToArray();
            });
            // The minimap's world: a sprite for each region, the player's marker on the region's sprite, a quest icon for each area
            After<MinimapWorldView>(c =>
            {
                c.minimapSprites = Regions.Select(region =>
                {
                    MinimapSpriteView sprite = Child<MinimapSpriteView>(c, region);
                    sprite.id = region;
                    return sprite;
                }).ToArray();
                c.playerMarker.SetParent(c.minimapSprites[0].transform, false);
                c.questIcons = Regions.Concat(Pins.Keys).Select(area =>
                {
                    QuestIconView icon = Child<QuestIconView>(c.questIconsContainer, area);
                    icon.id = area;
                    return icon;
                }).ToArray();
            });

            // The story view stays active while hidden (the story is read into it at a load), as the tutorial hints do; it is at
            // the bottom of StoryController's stack, shown again when the dialogue opened over it closes
            Compose<StoryView>(c =>
            {
                c.CanTurnOff = false;
                c.IsStackable = true;
                c.cityListDB = Towns();
            });
            After<StoryLootChestView>(c =>
            {
                for (int i = 0; i < c.lootSlots.Length; i++)
                {
                    c.lootSlots[i].name = "Loot" + i;
                }
            });
            After<StoryView>(c =>
            {
                // the big chest: the chest with twice its slots
                StoryLootChestView chest = Scenes.Get<StoryLootChestView>(c, "lootChestPrafab");
                if (Scenes.Get<StoryLootChestView>(c, "lootChestBigPrafab") == chest)
                {
                    StoryLootChestView big = UnityEngine.Object.Instantiate(chest, chest.transform.parent);
                    big.name = "StoryLootChestBig";
                    for (int i = chest.lootSlots.Length; i < 2 * chest.lootSlots.Length; i++)
                    {
                        Wiring.Wire(Child<LootSlotView>(big, "Loot" + i));
                    }
                    big.lootSlots = big.GetComponentsInChildren<LootSlotView>(true);
                    Scenes.Set(c, "lootChestBigPrafab", big);
                }
                c.scrollView.storyView = c;
                Add<VerticalLayoutGroup>(Scenes.Get<GameObject>(c, "choiceGroupContainer"));
            });
            Compose<TutorialModalView>(c => c.CanTurnOff = false);
            After<TutorialModalView>(c => Rewire(c, c.confirmButton, "OnConfirmationButtonClick"));

            // A sound effect's prefab plays through its own source
            Compose<SFXView>(c => Add<AudioSource>(c));

            // The hero's frame (portrait, stamina, money) holds the diseases' icons
            Compose<PlayerFrameView>(c => Wiring.Wire(Child<DiseasesContainerView>(c, "Diseases")));

            // The story's content prefabs
            Compose<StoryTextView>(c => Child<Text>(c, "Text"));
            After<StorySkillCheckView>(c =>
            {
                c.diceSprites = DiceSprites();
                Array.ForEach(c.dice, die => die.sprite = c.diceSprites[0]);
                Add<Outline>(c.ui_finalResultValue);
                Rewire(c, c.rollDice, "OnRollDiceClick");
            });
            After<StoryLuckCheckView>(c =>
            {
                c.diceSprites = DiceSprites();
                Array.ForEach(c.dice, die => die.sprite = c.diceSprites[0]);
                Add<Outline>(c.ui_finalResultValue);
                Rewire(c, c.rollDice, "OnRollDiceClick");
            });
            Compose<ChoiceView>(c => Wiring.Add(c.gameObject, typeof(Button)));
            Compose<StoryImageView>(c => Add<Image>(c));

            // The in-game menu: its buttons call its On...Click
            After<FloatingMenuView>(c =>
            {
                foreach ((Button button, string method, string label) in new[] {
                    (c.quickSave, "OnQuickSaveClick", "SAUVE RAPIDE (F5)"), (c.quickLoad, "OnQuickLoadClick", "CHARGE RAPIDE (F9)"),
                    (c.saveGameBtn, "OnSaveCampaignClick", "SAUVER PARTIE"), (c.loadGameBtn, "OnLoadCampaignClick", "CHARGER PARTIE"),
                    (c.optionsBtn, "OnOptionsClick", "OPTIONS"), (c.quitBtn, "OnMainScreenClick", "MENU PRINCIPAL") })
                {
                    Rewire(c, button, method);
                    button.GetComponentInChildren<Text>(true).text = label;
                }
            });
            // The saves' list: the tab of a new save is a prefab of its own
            Compose<LoadGameTab>(c => Add<UISelectable>(c));
            After<LoadGameView>(c =>
            {
                foreach ((Button button, string label) in new[] { (c.loadBtn, "CHARGER"), (c.saveBtn, "SAUVER"), (c.deleteBtn, "SUPPRIMER") })
                {
                    Text text = button.GetComponentInChildren<Text>(true);
                    if (string.IsNullOrEmpty(text.text))
                    {
                        text.text = label;
                    }
                }
                if (c.saveGameTabPrefab == c.loadGameTabPrefab)
                {
                    c.saveGameTabPrefab = UnityEngine.Object.Instantiate(c.loadGameTabPrefab, c.loadGameTabPrefab.transform.parent);
                    c.saveGameTabPrefab.name = "NewSaveTab";
                    c.saveGameTabPrefab.isSaveTab = true;
                    c.saveGameTabPrefab.id = "";
                    c.saveGameTabPrefab.saveTitle.text = "NEW SAVE";
                }
            });

            // The text fields the Steam Deck's keyboard opens on, with the pad's way out of them: the save's name (down to OK)
            // and the hero's name on the creation screen (up to the gender, down to the difficulties)
            After<InputSaveNameView>(c => Scenes.Set(Add<SteamDeckKeyboardHelper>(c.input), "navBot", c.ok));
            After<CharacterCreationScreenView>(c =>
            {
                SteamDeckKeyboardHelper keyboard = Add<SteamDeckKeyboardHelper>(c.nameInput);
                Scenes.Set(keyboard, "navTop", c.gender.incBtn);
                Scenes.Set(keyboard, "navBot", c.difficultyToggles[0].toggle);
            });

            // The personal notes: their buttons, and the text area that a click puts into editing
            Compose<PersonalNotesView>(c => c.inputField = Child<PersonalNotesTextArea>(c, "textArea").GetComponent<TMPro.TMP_InputField>());
            After<PersonalNotesView>(c =>
            {
                foreach ((Button button, string method, string label) in new[] { (c.editButton, "OnClickEditButton", "MODIFIER"),
                    (c.saveButton, "OnClickSaveButton", "ENREGISTRER"), (c.cancelButton, "OnClickCancelButton", "ANNULER") })
                {
                    button.onClick.AddPersistentListener(c, method);
                    button.GetComponentInChildren<Text>(true).text = label;
                }
            });
            // The codewords' grid of cells
            After<CodewordsView>(c =>
            {
                Transform grid = Scenes.Get<Transform>(c, "codewordsContainer");
                for (int i = 0; i < CodewordCells; i++)
                {
                    Child<Text>(grid, "codeword" + i).gameObject.AddComponent<HeldCodewordMark>();
                }
            });

            // The quest log: a list of the regions' quests (a region's toggle, then a toggle for each quest) and the quest's page
            After<QuestsLogView>(c =>
            {
                c.questsDatabase.Add(Resources.Load<QuestList>("Data/Quests"));
                Add<Text>(c.rewardsText);
                Add<Text>(c.rewardsShards);
                Add<Outline>(c.questStatus);
                Rewire(c, c.trackButton, "OnTrackQuestButtonClick");
                Rewire(c, c.untrackButton, "OnUnTrackQuestButtonClick");
                c.trackButton.GetComponentInChildren<Text>(true).text = "SUIVRE";
                c.untrackButton.GetComponentInChildren<Text>(true).text = "NE PLUS SUIVRE";
            });
            Compose<QuestUIContainer>(c => Widget<Toggle>(c, "location"));
            After<QuestUIContainer>(c => Rewire(c, c.GetComponentInChildren<Toggle>(true), "OnQuestParentLocationTogglePointerClick"));
            Compose<QuestToggleView>(c =>
            {
                Toggle toggle = (Toggle)Wiring.Add(c.gameObject, typeof(Toggle));
                toggle.onValueChanged.AddPersistentListener(c, "OnTabButtonClick", c.gameObject);
            });
            After<QuestToggleView>(c => Rewire(c, c.GetComponent<Toggle>(), "OnQuestTogglePointerClick"));

            // The item's context menu: its buttons call its On...Click
            After<ContextMenuView>(c =>
            {
                foreach ((string action, string label) in new[] { ("Sell", "Vendre"), ("Drop", "Jeter"), ("Equip", "Équiper"), ("Consume", "Consommer"),
                    ("Use", "Utiliser"), ("Enchant", "Enchanter"), ("Unequip", "Retirer"), ("Learn", "Apprendre"), ("Transfer", "Transférer") })
                {
                    Button button = Scenes.Get<Button>(c, action.ToLowerInvariant());
                    Rewire(c, button, "On" + action + "ItemClick");
                    button.GetComponentInChildren<Text>(true).text = label;
                }
                c.open.GetComponentInChildren<Text>(true).text = "Ouvrir";
            });

            // The hero's figure: the prefab the character list points to, with its portraits (the save's icon names one)
            After<CharacterController>(c =>
            {
                foreach (Character character in c.charactersDB != null ? c.charactersDB.characters.Where(ch => ch.characterFigure.Length == 0) : Enumerable.Empty<Character>())
                {
                    character.characterFigure = new[] { Wiring.Prefab<CharacterFigure>(), Wiring.Prefab<CharacterFigure>() };
                }
            });
            Compose<CharacterFigure>(c => c.portraitsList = Enumerable.Range(0, 4).Select(i => NamedSprite("portrait" + i)).ToArray());

            After<ForgeView>(c => Add<ParticleSystem>(Scenes.Get<GameObject>(c, "vfx")));
            Compose<GamepadCameraScroll>(c => Add<SpriteRenderer>(c).sprite = Sprite.Create(null, new Rect(0f, 0f, 1000f, 1000f), new Vector2(0.5f, 0.5f)));

            Engine.RegisterScene(3, "Story", Build);
        }

        /// <summary>The world's regions (the additive scenes' names, player_location), with the map of each.</summary>
        private static readonly string[] Regions = { "sokara", "golnir", "isle_of_druids", "great_steppes", "uttaku", "akatsurai", "feathered_lands", "violet_ocean" };

        /// <summary>The map's pins: the knot each leads to, its region, its place on the map and its label.</summary>
        private static readonly Dictionary<string, (string region, Vector3 position, string label)> Pins = new Dictionary<string, (string, Vector3, string)>
        {
            { "forest_road", ("sokara", new Vector3(-4f, 3f, 0f), "Route de la forêt") },
            { "yellowport", ("sokara", new Vector3(0f, -2f, 0f), "Yellowport") },
            { "old_mill", ("sokara", new Vector3(4f, 3f, 0f), "Vieux moulin") },
            { "golnir_ferry", ("sokara", new Vector3(1f, 6f, 0f), "Bac de Golnir") },
            { "golnir_port", ("golnir", new Vector3(0f, 40f, 0f), "Port de Golnir") },
        };

        /// <summary>How many slots the backpack has (and its mirrors in the merchant, stash and forge views).</summary>
        public const int BackpackSize = 12;

        /// <summary>How many cells the codewords' grid has.</summary>
        public const int CodewordCells = 48;

        /// <summary>How many slots a stash tab, the flask and the traveller's bag have.</summary>
        public const int StashSize = 12;

        private static void Build()
        {
            GameObject canvas = new GameObject("UICanvas");
            canvas.tag = "UICanvas";
            canvas.AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The scene's managers
            AchievementsController achievements = new GameObject("AchievementsController").AddComponent<AchievementsController>();
            ShipsController ships = new GameObject("ShipsController").AddComponent<ShipsController>();
            BestiaryController bestiary = new GameObject("BestiaryController").AddComponent<BestiaryController>();
            VFXManager vfx = (VFXManager)Wiring.Add(new GameObject("VFXManager"), typeof(VFXManager));
            FrameHelper frames = new GameObject("FrameHelper").AddComponent<FrameHelper>();
            CanvasPositionHelper positions = new GameObject("CanvasPositionHelper").AddComponent<CanvasPositionHelper>();
            positions.UICanvas = canvas.GetComponent<Canvas>();
            CharacterController character = new GameObject("CharacterController").AddComponent<CharacterController>();
            new GameObject("SoundTrackController").AddComponent<SoundTrackController>().soundTrack = Scenes.Tracks("Sokara", "Underworld");

            // The object tagged UIControllers: the scene's UIController and the controllers that share its object
            GameObject controllers = new GameObject("UIControllers");
            controllers.tag = "UIControllers";
            controllers.AddComponent<SceneTransitionController>();
            controllers.AddComponent<ModalController>();
            InventoryController inventory = controllers.AddComponent<InventoryController>();
            StoryController story = controllers.AddComponent<StoryController>();
            TooltipController tooltips = controllers.AddComponent<TooltipController>();
            Scenes.Set(story, "UICanvas", canvas.transform);
            story.isMapFunctional = true;
            ControlPanelView controlPanel = Wiring.Prefab<ControlPanelView>();
            Scenes.Set(story, "controlPanelPrefab", new[] { controlPanel.transform, controlPanel.transform });
            // The dialogues the controller instantiates from their prefabs (a prefab for each device type)
            foreach (string field in new[] { "_harbourView", "_spellsView", "_personalNotesView", "_worldmapView", "_moneyTransferView",
                "_loadGameView", "_mainMenu", "_optionsView", "_inputSaveFileName", "_inputRiddleAnswer", "_inputMunitionStack" })
            {
                Type type = typeof(StoryController).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType.GetElementType();
                Array prefab = Array.CreateInstance(type, 2);
                prefab.SetValue(Wiring.Prefab(type), 0);
                prefab.SetValue(Wiring.Prefab(type), 1);
                Scenes.Set(story, field, prefab);
            }
            Scenes.Set(story, "_objectivesView", Wiring.Prefab<ObjectivesView>());
            // The tutorial's arrows, each pointing at a button of the HUD (the same arrow for each device type)
            foreach ((string field, string target) in new[] { ("tutorialArrowQuests", "quests"), ("tutorialArrowMap", "ShowWorldmap"),
                ("tutorialArrowInventory", "inventory"), ("tutorialArrowHelp", "help"), ("tutorialArrowStatuses", "PlayerFrame") })
            {
                TutorialArrowView arrow = Child<TutorialArrowView>(canvas.transform, field);
                Child<Text>(arrow, "Arrow").text = "--> [" + target + "]";
                Wiring.Wire(arrow);
                Scenes.Set(story, field, field == "tutorialArrowMap" || field == "tutorialArrowStatuses" ? (object)arrow : new[] { arrow, arrow });
            }

            // The world: the map with its regions and pins, the player's figure, the camera, the minimap
            GameObject ground = new GameObject("Map");
            ground.tag = "Ground";
            MapView map = ground.AddComponent<MapView>();
            Scenes.Set(map, "maps", Enum.GetValues(typeof(WorldMapType)).Cast<WorldMapType>().Select(type => Region(map, type)).ToArray());
            PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
            GameObject cameraObject = new GameObject("World Camera");
            cameraObject.tag = "World Camera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<ProCamera2D>();
            cameraObject.AddComponent<ProCamera2DPanAndZoom>();
            cameraObject.AddComponent<ProCamera2DNumericBoundaries>();
            cameraObject.AddComponent<ProCamera2DZoomToFitTargets>();
            CameraController camera = cameraObject.AddComponent<CameraController>();
            camera.player = player.transform;
            MinimapController minimapController = new GameObject("MinimapController").AddComponent<MinimapController>();
            MinimapView minimap = Child<MinimapView>(canvas.transform, "Minimap");
            minimap.tag = "Mini Map";

            foreach (Component c in new Component[] { achievements, ships, bestiary, vfx, frames, positions, character,
                controllers.GetComponent<SceneTransitionController>(), controllers.GetComponent<ModalController>(), inventory, story, tooltips,
                map, player, camera, minimapController, minimap })
            {
                Wiring.Wire(c);
            }
        }

        /// <summary>The towns' prefabs: Yellowport, with the places its town view offers.</summary>
        private static TownViewList Towns()
        {
            TownView town = Wiring.Prefab<TownView>();
            if (town.townKnot != "yellowport")
            {
                town.name = town.townKnot = "yellowport";
                town.isTutorial = true;
                Dictionary<string, string> places = new Dictionary<string, string>
                {
                    { "Market", "Marché" }, { "Stash", "Coffre" }, { "Port", "Port" }, { "Inn", "Taverne du Marin Ivre" },
                    { "Temple", "Temple de Maka" }, { "Explore", "Explorer la ville" }, { "Artificer", "Artificier" }, { "LeaveCity", "Quitter Yellowport" }
                };
                foreach (Button button in town.GetComponentsInChildren<Button>(true))
                {
                    if (places.TryGetValue(button.name, out string label))
                    {
                        Child<Text>(button, "Text").text = label;
                        Add<UISelectable>(button);
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(button.gameObject);
                    }
                }
                foreach (Quest quest in town.questDB.quests.Where(q => q.ink_quest_area == town.townKnot))
                {
                    foreach (bool target in new[] { false, true })
                    {
                        QuestIconView icon = Child<QuestIconView>(town, quest.ink_knot + (target ? "_target" : ""));
                        icon.id = quest.ink_knot;
                        icon.isTarget = target;
                    }
                }
            }
            TownViewList list = ScriptableObject.CreateInstance<TownViewList>();
            list.towns = new List<TownView> { town };
            return list;
        }

        /// <summary>A region of the map: its map sprite (which the minimap reads positions from) and its pins.</summary>
        private static WorldMapActiveView Region(MapView map, WorldMapType type)
        {
            string id = type.ToString().ToLowerInvariant();
            WorldMapActiveView region = Child<WorldMapActiveView>(map, id);
            region.type = type;
            CoordinateMap book = Add<CoordinateMap>(region);
            book.id = id;
            book.GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0f, 0f, 2000f, 2000f), new Vector2(0.5f, 0.5f));
            List<KeyValuePair<string, (string region, Vector3 position, string label)>> pins = Pins.Where(pin => pin.Value.region == id).ToList();
            region.transform.position = pins.Count > 0 ? pins[0].Value.position : new Vector3(100f * (int)type, -100f, 0f);
            region.mapChoices = pins.Select(pin =>
            {
                MapChoiceView choice = Child<MapChoiceView>(region, pin.Key);
                choice.knotID = pin.Key;
                Scenes.Set(choice, "canvasGroup", choice.GetComponent<CanvasGroup>());
                choice.transform.position = pin.Value.position;
                Button button = Widget<Button>(choice, pin.Key);
                button.GetComponentInChildren<Text>().text = pin.Value.label;
                Child<VFXFieldSparks>(choice, "Sparks");
                Child<VFXFieldQuestionMarks>(choice, "QuestionMarks");
                Wiring.Wire(choice);
                Rewire(choice, button, "OnClick");
                return choice;
            }).ToArray();
            return region;
        }

        private static Sprite NamedSprite(string name)
        {
            Sprite sprite = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        private static Sprite[] DiceSprites()
        {
            return Enumerable.Range(1, 6).Select(face => NamedSprite(face.ToString())).ToArray();
        }

        private static void Compose<T>(Action<T> compose) where T : Component
        {
            Wiring.Compose[typeof(T)] = Chain(typeof(T), c => compose((T)c));
        }

        private static void After<T>(Action<T> after) where T : Component
        {
            Action<Component> before = Wiring.After.TryGetValue(typeof(T), out Action<Component> a) ? a : null;
            Wiring.After[typeof(T)] = c =>
            {
                before?.Invoke(c);
                after((T)c);
            };
        }

        /// <summary>The entry already there for this type (the other scenes' builders), then this one.</summary>
        private static Action<Component> Chain(Type type, Action<Component> then)
        {
            Action<Component> before = Wiring.Compose.TryGetValue(type, out Action<Component> a) ? a : null;
            return c =>
            {
                before?.Invoke(c);
                then(c);
            };
        }

        private static T Add<T>(Component c) where T : Component
        {
            return Add<T>(c.gameObject);
        }

        private static T Add<T>(GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>The prefab's own button for this On...Click (in place of the one Wiring made for it).</summary>
        private static void Rewire(Component c, Selectable button, string method)
        {
            Transform made = c.transform.Find(Wiring.ButtonName(method));
            if (made == null || made == button.transform)
            {
                return;
            }
            UnityEngine.Object.DestroyImmediate(made.gameObject);
            if (button is Toggle toggle)
            {
                toggle.onValueChanged.AddPersistentListener(c, method);
            }
            else
            {
                ((Button)button).onClick.AddPersistentListener(c, method);
            }
        }

        /// <summary>A component of the game that the prefab holds on the same object, wired.</summary>
        private static void Companion<T>(Component c) where T : Component
        {
            Wiring.Wire(Wiring.Add(c.gameObject, typeof(T)));
        }

        private static void Slots<T>(Component owner, string name, int count) where T : ItemSlotView
        {
            for (int i = 0; i < count; i++)
            {
                Wiring.Wire(Child<T>(owner, name + i));
            }
        }

        /// <summary>A widget child with its label, as Wiring makes them.</summary>
        private static T Widget<T>(Component parent, string name) where T : Component
        {
            T widget = Child<T>(parent, name);
            Child<Text>(widget, "Text");
            return widget;
        }

        private static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return (T)Wiring.Add(go, typeof(T));
        }
    }

    /// <summary>Stands in for a slot's item icon, which the text screen can't show: the slot's name and its item's.</summary>
    [RequireComponent(typeof(Text))]
    public class ItemIconLabel : MonoBehaviour
    {
        private ItemSlotView slot;

        private void Awake()
        {
            slot = GetComponentInParent<ItemSlotView>();
        }

        private void LateUpdate()
        {
            GetComponent<Text>().text = slot != null && slot.Item != null ? slot.name + ": " + slot.Item.name : "";
        }
    }

    /// <summary>Stands in for the green of a held codeword in the codewords' grid, which the text screen can't show: the
    /// cell's box is ticked while its text is green.</summary>
    [RequireComponent(typeof(Text))]
    public class HeldCodewordMark : Toggle
    {
        private static readonly Color held = new Color32(104, 181, 99, 255);

        private void LateUpdate()
        {
            interactable = false;
            isOn = GetComponent<Text>().color == held;
        }
    }
}
