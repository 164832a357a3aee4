/*
 * Tracks which ids in a registered set are unlocked, and persists only the unlocked ids as a
 * comma-separated string in PlayerPrefs under StorageKey. An id counts as locked when it is in
 * LockedItems and not in UnlockedItems. Unlock, Lock, LockAllItems and UnlockAllItems save right
 * away. Start loads the saved list when LoadOnStart is set, so ids added before Start see no
 * stored unlocks.
 */
namespace Cyvanix.Dornetro
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class DornetroLockUnlockItems : MonoBehaviour
	{
		public event Action<DornetroId> Locked;
		public event Action<DornetroId> Unlocked;
		public bool LoadOnStart = true;
		public string StorageKey = "Dornetro Unlocked Items";
		[HideInInspector]
		public List<DornetroId> LockedItems = new List<DornetroId>();
		private List<DornetroId> UnlockedItems = new List<DornetroId>();



		public void AddLockedItem(DornetroId id)
		{
			// Sorting keeps LockedItems in Guid order. The branch picks Locked or Unlocked by
			// whether the unlocked list already holds the id.
			if (!this.LockedItems.Contains(id))
			{
				this.LockedItems.Add(id);
				this.LockedItems.Sort();
				if (this.IsLocked(id))
				{
					this.Locked._(i => i(id));
				}
				else
				{
					this.Unlocked._(i => i(id));
				}
			}
		}

		public void LockAllItems()
		{
			this.UnlockedItems.Clear();
			this.SaveUnlockedItems();
			foreach (var id in this.LockedItems)
				this.Locked._(i => i(id));
		}

		public void UnlockAllItems()
		{
			this.UnlockedItems = this.LockedItems._(i => new List<DornetroId>(this.LockedItems), new List<DornetroId>());
			this.SaveUnlockedItems();
			foreach (var id in this.UnlockedItems)
				this.Unlocked._(i => i(id));
		}

		public bool IsLocked(DornetroId id)
		{
			return this.LockedItems.Contains(id) && !this.UnlockedItems.Contains(id);
		}

		public void Unlock(DornetroId id)
		{
			if (this.IsLocked(id))
			{
				this.UnlockedItems.Add(id);
				this.SaveUnlockedItems();
				this.Unlocked._(i => i(id));
			}
		}

		public void Lock(DornetroId id)
		{
			if (!this.IsLocked(id))
			{
				// An already locked id never reaches this line. An id in UnlockedItems is dropped,
				// saved and reported, and an id in neither list changes nothing.
				if (this.UnlockedItems.Remove(id))
				{
					this.SaveUnlockedItems();
					this.Locked._(i => i(id));
				}
			}
		}

		private static readonly string encodingEeparator = ",";
		private static readonly char[] decodingSeparator = new[] { ',' };
		public bool SaveUnlockedItems()
		{
			try
			{
				// Two ids are saved as their two GUID strings joined by one comma. An empty list
				// saves an empty string, which loading turns back into an empty list.
				PlayerPrefs.SetString(this.StorageKey, string.Join(encodingEeparator, this.UnlockedItems.Select(i => i.ToString()).ToArray()));
				PlayerPrefs.Save();
				return true;
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				return false;
			}
		}

		public bool LoadUnlockedItems()
		{
			string items = null;
			try
			{
				items = PlayerPrefs.GetString(this.StorageKey, string.Empty);
				// Any malformed id throws inside DornetroId, so the whole load fails, returns false
				// and keeps the previous list.
				this.UnlockedItems = items.Split(decodingSeparator, StringSplitOptions.RemoveEmptyEntries).ToList().Select(i => new DornetroId(i)).ToList();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void Start()
		{
			if (this.LoadOnStart)
			{
				this.LoadUnlockedItems();
			}
		}



		public IEnumerable<DornetroId> CurrentLockedItems
		{
			get
			{
				return this.LockedItems.Except(this.UnlockedItems);
			}
		}

		public IEnumerable<DornetroId> CurrentUnlockedItems
		{
			get
			{
				return this.UnlockedItems;
			}
		}

		public void Remove(DornetroId id)
		{
			// This is read before removal because afterwards the id is in neither list and would
			// never count as locked.
			bool wasLocked = this.IsLocked(id);

			if (this.LockedItems != null)
				this.LockedItems.Remove(id);
			if (this.UnlockedItems != null)
				this.UnlockedItems.Remove(id);

			if (wasLocked)
				this.Unlocked._(i => i(id));
		}

		public void RemoveAll()
		{
			// ToArray snapshots the lazy Except query, because Remove changes LockedItems while
			// the loop runs.
			foreach (var id in this.CurrentLockedItems.ToArray())
			{
				this.Remove(id);
			}
			this.LockedItems.Clear();
			this.UnlockedItems.Clear();
		}
	}
}
