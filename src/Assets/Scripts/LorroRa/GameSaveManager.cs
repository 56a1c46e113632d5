/*
 * Keeps the player's game saves in one collection that is loaded from and written back to the
 * "Saves" file, and tracks which save is current. On startup it loads that collection. Then, only
 * when no resume save exists, it looks for the older per-piece files and deletes each one it
 * finds. If a gamebook state was among them, it packs the pieces into a new resume save, makes
 * that save current and stores it. Each add, update or successful delete rewrites the whole file.
 */
using System;
using UnityEngine;

namespace LorroRa
{
	public class GameSaveManager : MonoSingleton<GameSaveManager>
	{
		public GameSavesModel Storage { get; private set; }
		public GameSave CurrentSavedState { get; private set; }

        protected override void Awake()
        {
            base.Awake();
			// Must run after LoadGameSaves, because LoadLegacyResumeGame reads Storage straight
			// away.
			LoadGameSaves();
			LoadLegacyResumeGame();
        }

        public void SetCurrentSavedState(GameSave gameSave)
		{
			CurrentSavedState = gameSave;
		}

		public void LoadLegacyResumeGame()
		{
			var save = Storage.FindResumeSave();
			// An existing resume save takes priority, and any legacy files are left on disk.
			if (save != null) return;

			// Only the gamebook state decides whether a resume save is built. The other files are
			// deleted either way, so a lone leftover "Stash" file is simply removed.
			bool foundLegacyResume = false;

			var loadedGamebookState = FileManager.Load<GamebookState>("GamebookState");
			if (loadedGamebookState != null)
			{
				foundLegacyResume = true;
				// Once deleted, the loaded pieces exist only in memory until StoreGameSave writes
				// them into "Saves".
				FileManager.Delete("GamebookState");
			}

			var loadedInventory = FileManager.Load<InventoryData>("Inventory");
			if (loadedInventory != null)
			{
				FileManager.Delete("Inventory");
			}
			var loadedEquipped = FileManager.Load<InventoryData>("Equipped");
			if (loadedEquipped != null)
			{
				FileManager.Delete("Equipped");
			}
			var loadedPrintedLines = FileManager.Load<RenderedContent>("PrintedLines");
			if (loadedPrintedLines != null)
			{
				FileManager.Delete("PrintedLines");
			}
			var loadedStash = FileManager.Load<InventoryData>("Stash");
			if (loadedStash != null)
			{
				FileManager.Delete("Stash");
			}
			var loadedStash1 = FileManager.Load<InventoryData>("Stash1");
			if (loadedStash1 != null)
			{
				FileManager.Delete("Stash1");
			}
			var loadedStash2 = FileManager.Load<InventoryData>("Stash2");
			if (loadedStash2 != null)
			{
				FileManager.Delete("Stash2");
			}
			var loadedShips = FileManager.Load<ShipList>("Ships");
			if (loadedShips != null)
			{
				FileManager.Delete("Ships");
			}
			var loadedAchievementsData = FileManager.Load<AchievementsData>("Achievements");
			if (loadedAchievementsData != null)
			{
				FileManager.Delete("Achievements");
			}

			if (!foundLegacyResume) return;

			Debug.Log("Found legacy saves! Converting them to the latest possible resume.");

			// Location, knot, ink version and ironman flag are read from GamebookManager.Instance,
			// so it must already exist when Awake runs.
			save = new GameSave(){
				label = "RESUME GAME",
				location = GamebookManager.Instance.GetPlayerMapLocation(),
				lastActiveKnotID = GamebookManager.Instance.GetLastActiveKnotID(),
				inkVersion = GamebookManager.Instance.GetLoadedGameStateInkVersion(),
				isIronman = GamebookManager.Instance.IsIronman(),
				isQuickSave = false,
				isResume = true,
				gamebookState = loadedGamebookState,
				renderedContent = loadedPrintedLines,
				equippedInventory = loadedEquipped,
				backpackInventory = loadedInventory,
				stashInventory = loadedStash,
				stashInventory1 = loadedStash1,
				stashInventory2 = loadedStash2,
				ships = loadedShips,
				achievementsData = loadedAchievementsData
			};

			SetCurrentSavedState(save);
			StoreGameSave(save);
		}

		public void LoadResumeGame()
		{
			// A save that is already current, such as a converted legacy resume, is not replaced.
			if (CurrentSavedState != null) return;

			var save = Storage.FindResumeSave();
			if (save == null) return;

			SetCurrentSavedState(save);
		}

		public void LoadGameSaves()
		{
			try
			{
				Storage = FileManager.Load<GameSavesModel>("Saves");
			}
			catch (System.Exception ex)
			{
				// If parsing fails, the raw text is copied to "Saves.bak" before an empty model
				// replaces it.
				Debug.Log(ex.Message);
				FileManager.Save(FileManager.Load<string>("Saves"), "Saves.bak");
			}

			if (Storage == null)
				Storage = new GameSavesModel();
		}

		public void StoreGameSaves()
		{
			if (Storage == null) return;
			FileManager.Save<GameSavesModel>(Storage, "Saves");
		}

		public void DeleteGameSaveByID(string id)
		{
			if (Storage == null) return;

			var hasDeleted = Storage.DeleteGameSaveByID(id);
			// Writes the file only when a save was actually removed.
			if (hasDeleted)
				StoreGameSaves();
		}

		public void DeleteResumeSave()
		{
			if (Storage == null) return;

			var save = Storage.FindResumeSave();
			if (save == null) return;

			var hasDeleted = Storage.DeleteGameSaveByID(save.guid);
			if (hasDeleted)
				StoreGameSaves();
		}

		public void StoreGameSave(GameSave gameSave)
		{
			var isSaved = false;

			if (Storage != null)
			{
				isSaved = Storage.UpdateExistingSave(gameSave);
			}
			else
			{
				Storage = new GameSavesModel();
			}

			// The save is appended as new when no existing save was updated or when the model was
			// just created.
			if (!isSaved)
			{
				Storage.gameSaves.Add(gameSave);
			}

			StoreGameSaves();
		}
	}
}
