/*
 * Holds three items for each item type, indexed by ItemUnlockType, and tracks which one of each is
 * selected. Awake selects the NORMAL item of every type, so all four arrays must be set before
 * activation and hold at least three entries in NORMAL, AD, INAPP order. The Select methods
 * overwrite the current choice for one type, and the Ad properties always return the AD entry
 * whatever is selected.
 */
using UnityEngine;
using Game.Utils;

namespace Game.Managers
{
	public class InventoryManager : Singleton<InventoryManager>
	{
		// One item of each type for each ItemUnlockType: NORMAL, AD, INAPP.
		[SerializeField]
		private GameObject[] _weapons;
		[SerializeField]
		private GameObject[] _grenades;
		[SerializeField]
		private GameObject[] _health;
		[SerializeField]
		private GameObject[] _armor;

		/// <summary>
		/// Null until Awake runs; after that each holds one element of its matching array.
		/// </summary>
		private GameObject _selectedWeapon;
		private GameObject _selectedGrenades;
		private GameObject _selectedHealth;
		private GameObject _selectedArmor;

		public GameObject SelectedWeapon
		{
			get
			{
				return _selectedWeapon;
			}
		}

		public GameObject SelectedGrenades
		{
			get
			{
				return _selectedGrenades;
			}
		}

		public GameObject SelectedHealth
		{
			get
			{
				return _selectedHealth;
			}
		}

		public GameObject SelectedArmor
		{
			get
			{
				return _selectedArmor;
			}
		}

		/// <summary>
		/// Reads a fixed slot, index 1 (AD), and does not depend on which item is selected.
		/// </summary>
		public GameObject WeaponAd
		{
			get
			{
				return _weapons[(int)ItemUnlockType.AD];
			}
		}

		public GameObject GrenadesAd
		{
			get
			{
				return _grenades[(int)ItemUnlockType.AD];
			}
		}

		public GameObject HealthAd
		{
			get
			{
				return _health[(int)ItemUnlockType.AD];
			}
		}

		public GameObject ArmorAd
		{
			get
			{
				return _armor[(int)ItemUnlockType.AD];
			}
		}

		/// <summary>
		/// Hides Singleton's Awake. The engine calls only the most derived Awake, so base.Awake()
		/// is what sets Instance; leaving it out would leave InventoryManager.Instance null.
		/// </summary>
		void Awake()
		{
			base.Awake();

			SelectWeapon(ItemUnlockType.NORMAL);
			SelectGrenades(ItemUnlockType.NORMAL);
			SelectHealth(ItemUnlockType.NORMAL);
			SelectArmor(ItemUnlockType.NORMAL);
		}

		/// <summary>
		/// The enum value is used directly as the index, so for example AD (1) picks _weapons[1].
		/// An array shorter than three throws IndexOutOfRangeException for INAPP.
		/// </summary>
		public void SelectWeapon(ItemUnlockType itemUnlockType)
		{
			_selectedWeapon = _weapons[(int)itemUnlockType];
		}

		public void SelectGrenades(ItemUnlockType itemUnlockType)
		{
			_selectedGrenades = _grenades[(int)itemUnlockType];
		}

		public void SelectHealth(ItemUnlockType itemUnlockType)
		{
			_selectedHealth = _health[(int)itemUnlockType];
		}

		public void SelectArmor(ItemUnlockType itemUnlockType)
		{
			_selectedArmor = _armor[(int)itemUnlockType];
		}
	}
}
