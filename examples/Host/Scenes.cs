// The scenes the game loads, built as their scene files would be: the root objects with the game's own components,
// their serialized fields set (Wiring gives the still-empty ones blank widgets, prefabs and data assets).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa.Host
{
    /// <summary>
    /// Scene building rests on keyed tables in Wiring: this class fills the asset paths and the
    /// per-type Compose and After hooks, then registers a builder for each scene index. Get and Set
    /// here reach serialized fields by name, so the hooks can touch private fields too.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The world regions, loaded additively by name (SceneTransitionController); nothing is built in them.</summary>
        private static readonly string[] Regions =
        {
            "isle_of_druids", "sokara", "golnir", "great_steppes", "uttaku", "akatsurai", "feathered_lands", "violet_ocean"
        };

        /// <summary>
        /// The asset paths and hooks are filled before the scene registrations at the end.
        /// StoryScene, InventoryViews and CombatScene register after them, and InventoryViews
        /// chains onto existing Compose and After entries, so its hooks wrap the ones set here
        /// rather than replacing them.
        /// </summary>
        public static void Register()
        {
            // A key names either one field as "Type.field" (as here) or a whole type (as with
            // "ItemList" below). The value is a path under the resources root.
            Wiring.Assets["GamebookManager.inkJSON"] = "Story/LorroRa";
            Wiring.Assets["GamebookManager._questItems"] = "Data/QuestItems";
            Wiring.Assets["GamebookManager._specialItems"] = "Data/SpecialItems";
            Wiring.Assets["ItemList"] = "Data/Items";
            Wiring.Assets["DiseaseList"] = "Data/Diseases";
            Wiring.Assets["BuffList"] = "Data/Buffs";
            Wiring.Assets["CurseList"] = "Data/Curses";
            Wiring.Assets["SkillList"] = "Data/Skills";
            Wiring.Assets["QuestList"] = "Data/Quests";
            Wiring.Assets["CurrencyList"] = "Data/Currencies";
            Wiring.Assets["AchievementList"] = "Data/Achievements";
            Wiring.Assets["CharacterList"] = "Data/Characters";
            Wiring.Assets["TutorialTipsList"] = "Data/TutorialTips";
            Wiring.Assets["StatusEffectList"] = "Data/StatusEffects";
            Wiring.Assets["PapyrusList"] = "Data/Papyri";
            Wiring.Assets["CombatEncountersList"] = "Data/CombatEncounters";
            // Plain assignment replaces any earlier entry for the type; only later registrations
            // that chain keep this one.
            Wiring.Compose[typeof(SoundManager)] = c =>
            {
                SoundManager sound = (SoundManager)c;
                sound.efxSource = new List<AudioSource> { Child<AudioSource>(c, "efx0"), Child<AudioSource>(c, "efx1") };
                sound.musicSource = Child<AudioSource>(c, "music");
                sound.btnclick = Resources.Load<AudioClip>("Audio/Click");
                // Every file in the SFX folder becomes a clip, loaded by its name without
                // extension: a file "Hit.wav" is loaded as "Audio/SFX/Hit". Directory.GetFiles
                // throws if the folder is missing.
                sound.SFXLibrary = System.IO.Directory.GetFiles(System.IO.Path.Combine(Resources.Root, "Audio", "SFX"))
                    .Select(file => Resources.Load<AudioClip>("Audio/SFX/" + System.IO.Path.GetFileNameWithoutExtension(file))).ToArray();
            };
            Wiring.Compose[typeof(DialogueView)] = c =>
            {
                c.gameObject.AddComponent<Animator>();
            };
            Wiring.Compose[typeof(ModalView)] = c => c.gameObject.AddComponent<ModalWindowAnimation>();
            // One slot per CursorType value, all left null.
            Wiring.Compose[typeof(CursorManager)] = c => Set(c, "cursors", new Texture2D[System.Enum.GetValues(typeof(CursorType)).Length]);
            Wiring.Compose[typeof(SkillView)] = c =>
            {
                c.gameObject.AddComponent<UnityEngine.UI.Image>();
                Child<UnityEngine.UI.Image>(c, "border");
            };
            // This runs after wiring, so the fields already hold buttons. It needs a child named
            // "Purchase", or Find returns null and the access throws. For the slot named
            // "Akatsurai" the buttons become "AkatsuraiStore", which now triggers the purchase,
            // and "AkatsuraiOwned".
            Wiring.After[typeof(DLCSlotView)] = c =>
            {
                UnityEngine.Object.DestroyImmediate(c.transform.Find("Purchase").gameObject);
                UnityEngine.UI.Button store = Get<UnityEngine.UI.Button>(c, "isInActiveBtn");
                store.name = c.name + "Store";
                store.onClick.AddPersistentListener(c, "OnPurchaseButtonClick");
                Get<UnityEngine.UI.Button>(c, "isActiveBtn").name = c.name + "Owned";
            };
            Wiring.Compose[typeof(SelectorLoopView)] = c => Child<UnityEngine.UI.Text>(c, "label");
            Wiring.After[typeof(RadialMenuView)] = c =>
            {
                foreach (string button in new[] { "showInventory", "showSkills", "showStory", "showQuests", "showHelp", "showShipManifest" })
                {
                    // Each named button gets a RadialButtonView, wired right away.
                    Wiring.Wire(Wiring.Add(Get<UnityEngine.UI.Button>(c, button).gameObject, typeof(RadialButtonView)));
                }
                // the buttons in the order of the controllers' radialDialogues (story, sheet, quests, spells, ships, bestiary)
                foreach (UnityEngine.UI.Button blank in Get<UnityEngine.UI.Button[]>(c, "radialButtons"))
                {
                    // The blanks that wiring put in radialButtons are destroyed before the array
                    // is replaced, so none stay in the hierarchy.
                    Object.DestroyImmediate(blank.gameObject);
                }
                Set(c, "radialButtons", new[] { "showStory", "showInventory", "showQuests", "showSkills", "showShipManifest", "showHelp" }
                    .Select(button => Get<UnityEngine.UI.Button>(c, button)).ToArray());
            };
            // tabContainers needs at least two entries: achievements and progression go to the
            // first, tutorials to the second.
            Wiring.After[typeof(ExtrasView)] = c =>
            {
                foreach (string prefab in new[] { "tipTitlePrefab", "tipTextPrefab", "achCategoryLabel" })
                {
                    Get<GameObject>(c, prefab).AddComponent<UnityEngine.UI.Text>();
                }
                Child<UnityEngine.UI.Text>(Get<GameObject>(c, "achCategoryLabel").transform, "progress");
                ExtrasView extras = (ExtrasView)c;
                extras.achievementsContent.SetParent(extras.tabContainers[0].transform, false);
                extras.progressionValue.transform.SetParent(extras.tabContainers[0].transform, false);
                extras.tutorialContent.SetParent(extras.tabContainers[1].transform, false);
            };
            Wiring.After[typeof(OptionsView)] = c =>
            {
                OptionsView options = (OptionsView)c;
                // The selectors cycle through the enum names as strings, in declaration order.
                options.fontSize.selectorOptions = System.Enum.GetNames(typeof(FontSize));
                options.lineHeight.selectorOptions = System.Enum.GetNames(typeof(LineHeight));
                options.fontSizeUI.selectorOptions = System.Enum.GetNames(typeof(FontSizeUI));
                options.displayMode.selectorOptions = new[] { FullScreenMode.FullScreenWindow, FullScreenMode.MaximizedWindow, FullScreenMode.ExclusiveFullScreen }
                    .Select(mode => mode.ToString()).ToArray();
                // Each arrow is renamed after its selector: "fontSize" gets "fontSizeRight" and
                // "fontSizeLeft". Every selector listed needs both children.
                foreach (string selector in new[] { "fontSize", "lineHeight", "fontSizeUI", "resolution", "displayMode" })
                {
                    Transform arrows = Get<SelectorLoopView>(c, selector).transform;
                    arrows.Find("RightArrow").name = selector + "Right";
                    arrows.Find("LeftArrow").name = selector + "Left";
                }
                // The slider's minimum is left as wiring set it; only whole steps up to 3 are
                // possible.
                options.targetFrameRate.wholeNumbers = true;
                options.targetFrameRate.maxValue = 3f;
            };
            Wiring.Compose[typeof(CharacterCreationScreenView)] = c =>
            {
                CharacterCreationScreenView view = (CharacterCreationScreenView)c;
                // The characters' asset is edited in place: a character whose figure array is
                // empty gets two figure prefabs.
                CharacterList list = Resources.Load<CharacterList>("Data/Characters");
                foreach (Character character in list.characters)
                {
                    if (character.characterFigure.Length == 0)
                    {
                        character.characterFigure = new[] { Wiring.Prefab<CharacterFigure>(), Wiring.Prefab<CharacterFigure>() };
                    }
                }
                view.characters = list.characters.ToArray();
                // The number of starting skill slots comes from the first character alone. An
                // empty list throws here, and a character with more skills than the first has no
                // slot for the extras. With three skills the slots are "startingSkill0" to
                // "startingSkill2" plus "startingSkillDesc0" to "startingSkillDesc2".
                int skills = list.characters[0].startingSkills.Length;
                view.startingSkills = new SkillView[skills];
                view.startingSkillsDesc = new UnityEngine.UI.Text[skills];
                for (int i = 0; i < skills; i++)
                {
                    view.startingSkills[i] = Wiring.Create<SkillView>("startingSkill" + i, c.transform);
                    view.startingSkillsDesc[i] = Child<UnityEngine.UI.Text>(c, "startingSkillDesc" + i);
                }
            };
            Wiring.After[typeof(CharacterCreationScreenView)] = c =>
            {
                CharacterCreationScreenView view = (CharacterCreationScreenView)c;
                // Options follow the order of the characters' asset, so index i of the selector is
                // view.characters[i].
                view.profession.selectorOptions = view.characters.Select(character => character.profession).ToArray();
                view.gender.selectorOptions = System.Enum.GetNames(typeof(Gender));
                // Only the first four toggles are named, and difficultyToggles needs at least
                // four. The pointer-down handler below goes on every toggle, each with its own
                // index.
                string[] difficulties = { "explorer", "adventurer", "classic", "ironman" };
                for (int i = 0; i < difficulties.Length; i++)
                {
                    view.difficultyToggles[i].toggle.name = difficulties[i];
                }
                view.legacyToggle.toggle.name = "legacy";
                for (int i = 0; i < view.difficultyToggles.Length; i++)
                {
                    view.difficultyToggles[i].toggle.gameObject.AddComponent<DifficultyPointerDown>().index = i;
                }
                // These names must hold before CharacterCreationAnimation.Start, which finds
                // "professionRight" and "professionLeft".
                foreach (string selector in new[] { "profession", "prop1", "prop2", "prop3", "prop4" })
                {
                    Transform arrows = Get<SelectorLoopView>(c, selector).transform;
                    arrows.Find("RightArrow").name = selector + "Right";
                    arrows.Find("LeftArrow").name = selector + "Left";
                }
                // Gender uses its own inc and dec buttons, renamed and given the arrow clicks
                // directly. Its RightArrow and LeftArrow children are then destroyed; the renaming
                // loop above skips gender, so those children still carry their original names.
                view.gender.incBtn.name = "genderNext";
                view.gender.decBtn.name = "genderPrevious";
                view.gender.incBtn.onClick.AddPersistentListener(view.gender, "OnRightArrowButtonClick");
                view.gender.decBtn.onClick.AddPersistentListener(view.gender, "OnLeftArrowButtonClick");
                Object.DestroyImmediate(view.gender.transform.Find("RightArrow").gameObject);
                Object.DestroyImmediate(view.gender.transform.Find("LeftArrow").gameObject);
                // Added last, so its Start sees the renamed and wired buttons.
                c.gameObject.AddComponent<CharacterCreationAnimation>();
            };
            Wiring.Compose[typeof(LoadGameTab)] = c =>
            {
                LoadGameTab tab = (LoadGameTab)c;
                tab.toggle = c.GetComponent<UnityEngine.UI.Toggle>();
                // The tab passes itself as the listener's argument.
                tab.toggle.onValueChanged.AddPersistentListener(c, "OnTabClick", c);
            };
            // FrameType fixes the count, one null sprite per value. InventoryViews' After refills
            // this only when the array is empty.
            Wiring.Compose[typeof(FrameHelper)] = c => ((FrameHelper)c).frames = new Sprite[System.Enum.GetValues(typeof(FrameType)).Length];
            Wiring.Compose[typeof(CharacterFigure)] = c =>
            {
                // Each figure gets a plate child and a SpriteRenderer on itself.
                Wiring.Create<CharacterFigurePlateView>("plate", c.transform);
                c.gameObject.AddComponent<SpriteRenderer>();
            };
            Wiring.After[typeof(SceneTransitionController)] = c =>
            {
                ((SceneTransitionController)c).sceneTransitionPrefab.AddComponent<Animator>();
            };
            Wiring.Compose[typeof(DLCContainerView)] = c =>
            {
                Wiring.Wire(Child<AkatsuraiDLCSlotView>(c, "Akatsurai"));
                Wiring.Wire(Child<FeatheredLandsiDLCSlotView>(c, "FeatheredLands"));
                Wiring.Wire(Child<CastleOfLostSoulsDLCSlotView>(c, "CastleOfLostSouls"));
            };
            Wiring.After[typeof(MainMenuView)] = c =>
            {
                MainMenuView menu = (MainMenuView)c;
                // A child must exist under each MainMenuButtonIDs name, or Find returns null and
                // the access throws. Moving each one to the last sibling leaves the hierarchy in
                // the enum's order.
                foreach (MainMenuButtonIDs id in System.Enum.GetValues(typeof(MainMenuButtonIDs)))
                {
                    menu.menuButtons.Add(c.transform.Find(id.ToString()).GetComponent<UnityEngine.UI.Button>());
                    menu.menuButtons[menu.menuButtons.Count - 1].transform.SetAsLastSibling();
                }
                // the column's explicit up and down links, in the menu's order
                for (int i = 0; i < menu.menuButtons.Count; i++)
                {
                    // Navigation is a struct: it is copied, edited and assigned back, since
                    // editing the property's value in place would change nothing. With three
                    // buttons, the middle one links up to 0 and down to 2; the first has no up
                    // link and the last has no down link.
                    UnityEngine.UI.Navigation navigation = menu.menuButtons[i].navigation;
                    navigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;
                    navigation.selectOnUp = i > 0 ? menu.menuButtons[i - 1] : null;
                    navigation.selectOnDown = i + 1 < menu.menuButtons.Count ? menu.menuButtons[i + 1] : null;
                    menu.menuButtons[i].navigation = navigation;
                }
            };

            Wiring.Compose[typeof(LoaderView)] = c =>
            {
                // Set silently does nothing when LoaderView has no field of that name.
                Set(c, "frameRate", 0.2f);
                Set(c, "frameCount", 4);
                c.gameObject.AddComponent<LoaderFillAnimation>();
            };

            // Scenes 0 and 1 are built here. The regions take 10 upward in Regions' order:
            // "isle_of_druids" is 10 and "violet_ocean" is 17.
            Engine.RegisterScene(0, "InputSelection", BuildInputSelection);
            Engine.RegisterScene(1, "Menu", BuildMenu);
            StoryScene.Register();
            InventoryViews.Register();
            CombatScene.Register();
            for (int i = 0; i < Regions.Length; i++)
            {
                Engine.RegisterScene(10 + i, Regions[i], () => { });
            }
            // "sokara" is at place 1, so the loop already gave it 10 + 1 = 11 with an empty
            // builder; this later call names that same index with the landmark builder.
            Engine.RegisterScene(11, "sokara", BuildSokara);
        }

        /// <summary>Scene 0: the input selection screen and the managers that live through every scene.</summary>
        private static void BuildInputSelection()
        {
            GameObject settings = new GameObject("SettingsManager");
            settings.AddComponent<SettingsManager>();
            // SoundManager shares the SettingsManager object and is wired right after it is added.
            // GamebookManager likewise carries both PlayerCharacter and GamebookManager.
            Wiring.Add(settings, typeof(SoundManager));
            Wiring.Wire(settings.GetComponent<SoundManager>());
            GameObject gamebook = new GameObject("GamebookManager");
            Wiring.Wire(gamebook.AddComponent<PlayerCharacter>());
            Wiring.Wire(gamebook.AddComponent<GamebookManager>());
            new GameObject("GameSaveManager").AddComponent<GameSaveManager>();
            Wiring.Create<CursorManager>("CursorManager");
            new GameObject("GalaxyManager").AddComponent<GalaxyManager>();
            new GameObject("GogAchievementsManager").AddComponent<GogAchievementsManager>();
            new GameObject("SteamAchievementsManager").AddComponent<SteamAchievementsManager>();
            new GameObject("NintendoDLCManager").AddComponent<NintendoDLCManager>();
            new GameObject("NintendoInputManager").AddComponent<NintendoInputManager>();
            new GameObject("NintendoFileManager").AddComponent<NintendoFileManager>();
            UIControllers<InputSelectionController>();
        }

        /// <summary>The Sokara region: its landmarks on the world map, shown or hidden by the story's progress.</summary>
        private static void BuildSokara()
        {
            new GameObject("HighKingSeat").AddComponent<HighKingSeatView>();
            new GameObject("RimeWaterLake").AddComponent<RimeWaterLakeView>();
            new GameObject("ShadarCastleRuins").AddComponent<ShadarCastleRuinsView>();
            new GameObject("ShadarCastleRebuilt").AddComponent<ShadarCastleRebuiltView>();
            new GameObject("BeladaiCamp").AddComponent<BeladaiCampView>();
            new GameObject("MysteryIsle").AddComponent<MysteryIsleView>();
        }

        /// <summary>Scene 1: the main menu.</summary>
        private static void BuildMenu()
        {
            Wiring.Create<FrameHelper>("FrameHelper");
            // The three character containers are new root objects, not parented under the
            // controller.
            Wiring.Create<CharacterController>("CharacterController").characterContainerViews = new[]
            {
                new GameObject("left").transform, new GameObject("centre").transform, new GameObject("right").transform
            };
            new GameObject("SoundTrackController").AddComponent<SoundTrackController>().soundTrack = Tracks("Main Theme");
            UIControllers<MenuController>();
        }

        /// <summary>The music tracks' data (AudioTrack assets) a scene's SoundTrackController lists.</summary>
        public static List<AudioTrack> Tracks(params string[] names)
        {
            // Tracks("Main Theme") gives a one-element list loaded from "Data/Music/Main Theme".
            return names.Select(name => Resources.Load<AudioTrack>("Data/Music/" + name)).ToList();
        }

        /// <summary>The UI canvas and the object tagged UIControllers that holds the scene's UIController.</summary>
        private static T UIControllers<T>() where T : UIController
        {
            // The canvas and the controllers' object are found through these tags.
            GameObject canvas = new GameObject("UICanvas");
            canvas.tag = "UICanvas";
            canvas.AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject controllers = new GameObject("UIControllers");
            controllers.tag = "UIControllers";
            controllers.AddComponent<SceneTransitionController>();
            controllers.AddComponent<ModalController>();
            T controller = controllers.AddComponent<T>();
            // Both names are tried because Set ignores the one the controller lacks. This happens
            // before Wire, so these fields already hold the canvas when wiring runs.
            Set(controller, "UICanvas", canvas.transform);
            Set(controller, "canvas", canvas.transform);
            // The transition and modal controllers are wired before the scene's own controller.
            Wiring.Wire(controllers.GetComponent<SceneTransitionController>());
            Wiring.Wire(controllers.GetComponent<ModalController>());
            Wiring.Wire(controller);
            return controller;
        }

        /// <summary>
        /// Unlike InventoryViews.Child, this uses plain AddComponent, not Wiring.Add.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>A serialized field as the inspector shows it.</summary>
        public static T Get<T>(Component c, string field)
        {
            // DeclaredOnly with the walk up BaseType finds private fields declared on base
            // classes, which a single GetField on the derived type would miss. The most derived
            // declaration wins. An unknown name gives default(T), and a field of another type
            // makes the cast throw.
            for (System.Type t = c.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(c);
                }
            }
            return default(T);
        }

        /// <summary>A serialized field set as the inspector shows it.</summary>
        public static void Set(Component c, string field, object value)
        {
            // Same lookup as Get. An unknown name returns silently, and a value of the wrong type
            // makes SetValue throw.
            for (System.Type t = c.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(c, value);
                    return;
                }
            }
        }
    }

    /// <summary>Stands in for the character creation screen's animator controller: idle once shown; an arrow of the
    /// profession or gender selector plays a slide, whose clip event calls OnSlideAnimationComplete, as the prefab's
    /// arrows and clips do.</summary>
    public class CharacterCreationAnimation : MonoBehaviour
    {
        /// <summary>
        /// -1 means no slide is being timed; otherwise this is the Time.time at which the slide
        /// ends.
        /// </summary>
        private float slideEnd = -1f;

        private void Start()
        {
            CharacterCreationScreenView view = GetComponent<CharacterCreationScreenView>();
            // These are runtime listeners, added on top of the persistent ones from wiring. Both
            // gender buttons call the same handler.
            view.profession.transform.Find("professionRight").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => view.OnProfessionSelectorClick("right"));
            view.profession.transform.Find("professionLeft").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => view.OnProfessionSelectorClick("left"));
            view.gender.incBtn.onClick.AddListener(view.OnGenderSelectorClick);
            view.gender.decBtn.onClick.AddListener(view.OnGenderSelectorClick);
        }

        private void Update()
        {
            CharacterCreationScreenView view = GetComponent<CharacterCreationScreenView>();
            Animator animator = GetComponent<Animator>();
            string state = view.GetCurrentAnimationState();
            // The timer starts only when none is running, so a state that stays "right" for
            // several frames doesn't push the end back. A slide seen at Time.time 5.0 ends on the
            // first frame at or after 5.3.
            if (slideEnd < 0f && (state == "right" || state == "left" || state == "fadeout"))
            {
                slideEnd = Time.time + 0.3f;
            }
            else if (slideEnd >= 0f && Time.time >= slideEnd)
            {
                // Clearing the timer first lets the next slide start a fresh one.
                slideEnd = -1f;
                animator.Play("CharCreateIdleShown");
                view.OnSlideAnimationComplete();
            }
            else if (slideEnd < 0f && view.isVisible && state != "CharCreateIdleShown")
            {
                animator.Play("CharCreateIdleShown");
            }
        }
    }

    /// <summary>Stands in for the modal prefab's animator controller: the window shown plays UIWindowShow (after the frame's
    /// updates, so the press that opened it isn't read again), and the animator starts over when the window is switched
    /// off, as Unity's does.</summary>
    public class ModalWindowAnimation : MonoBehaviour
    {
        private void LateUpdate()
        {
            if (GetComponent<ModalView>().isVisible && GetComponent<ModalView>().GetCurrentAnimationState() != "UIWindowShow")
            {
                GetComponent<Animator>().Play("UIWindowShow");
            }
        }

        private void OnDisable()
        {
            GetComponent<Animator>().Play("");
        }
    }

    /// <summary>Stands in for the event trigger on a difficulty toggle of the character creation screen: a pointer down
    /// on it calls OnDifficultyPointerDown with the toggle's index, as the prefab's trigger does.</summary>
    public class DifficultyPointerDown : MonoBehaviour, IPointerDownHandler
    {
        public int index;

        public void OnPointerDown(PointerEventData eventData)
        {
            GetComponentInParent<CharacterCreationScreenView>().OnDifficultyPointerDown(index);
        }
    }

    /// <summary>Stands in for the loader prefab's animation clip, which fills the loading bar while it shows.</summary>
    public class LoaderFillAnimation : MonoBehaviour
    {
        private void Update()
        {
            // The fill grows by the frame's time and is capped at 1, so it fills in about one
            // second from 0. Nothing here resets it.
            UnityEngine.UI.Image fill = GetComponent<LoaderView>().fill;
            fill.fillAmount = Mathf.Min(1f, fill.fillAmount + Time.deltaTime);
        }
    }
}
